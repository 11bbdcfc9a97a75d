// Stand-in for the Unity engine: Transform and RectTransform. World values come from the local
// ones through the parents; scale is applied per axis, without rotation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        /// <summary>
        /// Read-only here, so reparenting goes through SetParent; in Unity, parent can also be
        /// assigned.
        /// </summary>
        public Transform parent => _parent;

        internal Transform root => _parent is not null ? _parent.root : this;
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        public Vector3 lossyScale => _parent is not null ? Vector3.Scale(_parent.lossyScale, m_LocalScale) : m_LocalScale;

        public Vector3 position
        {
            get => _parent is not null ? _parent.TransformPoint(m_LocalPosition) : m_LocalPosition;
            set => m_LocalPosition = _parent is not null ? _parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => _parent is not null ? _parent.rotation * m_LocalRotation : m_LocalRotation;
            set => m_LocalRotation = _parent is not null ? Quaternion.Inverse(_parent.rotation) * value : value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        /// <summary>Moves along this transform's own axes.</summary>
        public void Translate(Vector3 translation) => position += rotation * translation;

        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            SetParentQuietly(newParent, worldPositionStays);
            Engine.Refresh(gameObject);
        }

        internal void SetParentQuietly(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position, scale = lossyScale;
            var worldRotation = rotation;
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
            if (!worldPositionStays)
                return;
            var parentScale = newParent is not null ? newParent.lossyScale : Vector3.one;
            m_LocalScale = new Vector3(scale.x / parentScale.x, scale.y / parentScale.y, scale.z / parentScale.z);
            position = worldPosition;
            rotation = worldRotation;
        }

        /// <summary>A direct child of that name, or null.</summary>
        public Transform Find(string n) => _children.Find(c => c.name == n);

        /// <summary>This transform and all below it, parents before children.</summary>
        internal List<Transform> Subtree()
        {
            var list = new List<Transform> {this};
            for (var i = 0; i < list.Count; i++)
                list.AddRange(list[i]._children);
            return list;
        }

        internal void CopyPlacement(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
            _parent = other._parent;
            _children.AddRange(other._children);
            foreach (var child in _children)
                child._parent = this;
            if (_parent is not null)
                _parent._children[_parent._children.IndexOf(other)] = this;
        }
    }

    /// <summary>A UI transform; its rect is sizeDelta around the pivot at its centre.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
