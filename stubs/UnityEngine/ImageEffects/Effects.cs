// Plain stand-in for Unity's Standard Assets image effects: camera components that draw nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public abstract class PostEffectsBase : MonoBehaviour
    {
    }

    public class BloomOptimized : PostEffectsBase
    {
    }

    public class TiltShift : PostEffectsBase
    {
    }
}
