// Plain stand-in for the Colorful image effects: camera components that hold their settings and draw nothing.
using UnityEngine;

namespace Colorful
{
    public abstract class BaseEffect : MonoBehaviour
    {
    }

    public class FastVignette : BaseEffect
    {
        public Color Color;
    }

    public class VintageFast : BaseEffect
    {
    }

    public class ContrastVignette : BaseEffect
    {
    }
}
