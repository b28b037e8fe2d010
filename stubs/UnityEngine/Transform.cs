// A plain stand-in for the Unity engine's transforms, written from what the game's scripts call; not Unity's code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// Place and scale under a parent; rotation is not modelled.
    public class Transform : Component
    {
        private Transform _parent;
        private Vector3 _localPosition;
        internal readonly List<Transform> children = new();
        public Vector3 localScale = Vector3.one;

        public virtual Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Vector3 position
        {
            get => TransformPoint(Vector3.zero);
            set => localPosition = _parent ? _parent.InverseTransformPoint(value) : value;
        }

        public Vector3 lossyScale => _parent ? Vector3.Scale(_parent.lossyScale, localScale) : localScale;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only direct children with exactly this name match; Unity's Find also takes a
        /// slash-separated path such as "a/b" to reach deeper descendants.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);

        public Vector3 TransformPoint(Vector3 point)
        {
            var local = localPosition + Vector3.Scale(localScale, point);
            return _parent ? _parent.TransformPoint(local) : local;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = (_parent ? _parent.InverseTransformPoint(point) : point) - localPosition;
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var world = position;
            var scale = lossyScale;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                var parentScale = p ? p.lossyScale : Vector3.one;
                localScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
                position = world;
            }
        }
    }

    /// A UI element: its rect and place follow from its anchors inside the parent's rect (pivot at the centre).
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new(0.5f, 0.5f), anchorMax = new(0.5f, 0.5f), anchoredPosition, sizeDelta = new(100f, 100f);

        public Rect rect
        {
            get
            {
                var size = parent is RectTransform area ? Vector2.Scale(area.rect.size, anchorMax - anchorMin) + sizeDelta : sizeDelta;
                return new Rect(size * -0.5f, size);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                if (parent is not RectTransform area)
                {
                    return base.localPosition;
                }
                var r = area.rect;
                var centre = r.min + Vector2.Scale(r.size, (anchorMin + anchorMax) * 0.5f) + anchoredPosition;
                return new Vector3(centre.x, centre.y, base.localPosition.z);
            }
            // Under a RectTransform parent the getter rebuilds x and y from the anchors, so a set
            // value keeps only its z; in Unity, setting it moves anchoredPosition to match.
            set => base.localPosition = value;
        }
    }
}
