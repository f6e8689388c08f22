// Plain stand-in for Unity's Standard Assets image effects: camera components that draw nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
    }

    public class TiltShift : MonoBehaviour
    {
    }
}
