// Plain stand-in for Spriter2UnityDX's EntityRenderer: holds the sorting and alpha values the game sets; draws nothing.
using UnityEngine;

namespace Spriter2UnityDX
{
    public class EntityRenderer : MonoBehaviour
    {
        public float Alpha = 1.0f;
        public int SortingOrder;
        public int SortingLayerID;
    }
}
