// Stand-in for the Unity engine's Transform and RectTransform: the hierarchy, local position,
// scale and rotation, and a world position that adds up the parents' positions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        [SerializeField] private Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] private Vector3 m_LocalScale = new Vector3(1, 1, 1);
        [SerializeField] private Quaternion m_Rotation = Quaternion.identity;

        public Transform parent => _parent;

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        /// <summary>
        /// World position: the local positions of this transform and its parents added up.
        /// </summary>
        public Vector3 position
        {
            // Unlike Unity, the parents' rotation and scale are not applied here, so a rotated or
            // scaled parent moves a child exactly as a plain one would.
            get
            {
                Vector3 result = m_LocalPosition;
                for (Transform t = _parent; !ReferenceEquals(t, null); t = t._parent)
                {
                    result = result + t.m_LocalPosition;
                }
                return result;
            }
            set
            {
                m_LocalPosition = ReferenceEquals(_parent, null) ? value : value - _parent.position;
            }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        /// <summary>
        /// One stored value that no parent affects, unlike Unity, where rotation is the world
        /// rotation combined with the parents' rotations.
        /// </summary>
        public Quaternion rotation
        {
            get { return m_Rotation; }
            set { m_Rotation = value; }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            SetParentWithoutNotify(newParent);
            if (worldPositionStays)
            {
                position = world;
            }
            Runtime.Refresh(gameObject);
        }

        internal void SetParentWithoutNotify(Transform newParent)
        {
            if (!ReferenceEquals(_parent, null))
            {
                _parent.children.Remove(this);
            }
            else
            {
                Runtime.roots.Remove(gameObject);
            }
            _parent = newParent;
            if (!ReferenceEquals(newParent, null))
            {
                newParent.children.Add(this);
            }
            else if (!gameObject.destroyed)
            {
                Runtime.roots.Add(gameObject);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetSiblingIndex(int index)
        {
            if (ReferenceEquals(_parent, null))
            {
                return;
            }
            List<Transform> siblings = _parent.children;
            siblings.Remove(this);
            siblings.Insert(System.Math.Min(System.Math.Max(index, 0), siblings.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        /// <summary>
        /// Walks a copy of the children, so a child may be moved or destroyed while iterating.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }
    }
}
