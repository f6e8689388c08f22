// Part of the plain stand-in for the Unity engine: Transform and RectTransform (a parent, ordered children, positions; rotation is only held).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        [field: SerializeField]
        public Vector3 localPosition { get; set; }
        [field: SerializeField]
        public Quaternion localRotation { get; set; }
        [field: SerializeField]
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        // World position: the parent's position plus the local position scaled by the parent's world scale.
        public Vector3 position
        {
            get { return _parent is null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent is null ? value : _parent.InverseTransformPoint(value); }
        }

        /// <summary>
        /// There is no setter here, unlike Unity, where assigning parent moves the transform under
        /// the new parent as SetParent does.
        /// </summary>
        public Transform parent
        {
            get { return _parent; }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent is not null)
                    t = t._parent;
                return t;
            }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        // A direct child by name, active or not.
        public Transform Find(string n)
        {
            foreach (Transform child in _children)
            {
                // Only the whole name is compared, so a path such as "Arm/Hand" matches nothing,
                // unlike Unity, whose Find follows such a path down through the children.
                if (child._gameObject._name == n)
                    return child;
            }
            return null;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent))
                return;
            bool wasActive = _gameObject.activeInHierarchy;
            Vector3 worldPosition = position;
            Vector3 worldScale = LossyScale;
            if (_parent is not null)
                _parent._children.Remove(this);
            _parent = p;
            if (p is not null)
                p._children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                localScale = p is null ? worldScale : Divide(worldScale, p.LossyScale);
            }
            Engine.HierarchyChanged(_gameObject, wasActive);
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 s = LossyScale;
            return this.position + new Vector3(position.x * s.x, position.y * s.y, position.z * s.z);
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a copy of the child list taken at this call, so reparenting or adding
            // children during a foreach changes neither the order nor the count visited, unlike
            // Unity's enumerator, which reads the live children by index.
            return _children.ToArray().GetEnumerator();
        }

        internal Vector3 LossyScale
        {
            get
            {
                Vector3 s = localScale;
                for (Transform t = _parent; t is not null; t = t._parent)
                    s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
                return s;
            }
        }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            return Divide(world - position, LossyScale);
        }

        private static Vector3 Divide(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }
    }

    // The rect is centred on the pivot; its size is sizeDelta plus the anchored share of a parent RectTransform.
    public class RectTransform : Transform
    {
        [field: SerializeField]
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        [field: SerializeField]
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        [field: SerializeField]
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                RectTransform p = _parent as RectTransform;
                if (p is not null)
                {
                    Rect pr = p.rect;
                    size.x += pr.width * (anchorMax.x - anchorMin.x);
                    size.y += pr.height * (anchorMax.y - anchorMin.y);
                }
                return new Rect(-size.x / 2f, -size.y / 2f, size.x, size.y);
            }
        }

        // Bottom-left, top-left, top-right, bottom-right, as in Unity.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
