// Plain stand-in for the Colorful image effects: camera components that hold their settings and draw nothing.
using UnityEngine;

namespace Colorful
{
    public class FastVignette : MonoBehaviour
    {
        public Color Color;
    }

    public class VintageFast : MonoBehaviour
    {
    }

    public class ContrastVignette : MonoBehaviour
    {
    }
}
