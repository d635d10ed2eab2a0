// Stand-in for Unity's Transform and RectTransform: the parent and child hierarchy, sibling order,
// Find by name or path, and positions (a world position is the parent's position plus the local one).
using System.Collections;
using System.Collections.Generic;
using UnityHost;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 local = Vector3.zero;
        private Vector3 scale = Vector3.one;
        private Quaternion localRot = Quaternion.identity;

        public override Transform transform
        {
            get { return this; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        internal List<Transform> Children()
        {
            return new List<Transform>(children);
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform)
            {
                return;
            }
            Vector3 world = position;
            bool wasActive = go.activeInHierarchy;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
                go.keepOnLoad = false;
            }
            if (worldPositionStays)
            {
                position = world;
            }
            bool isActive = go.activeInHierarchy;
            if (wasActive != isActive)
            {
                Engine.HierarchyActiveChanged(go, isActive);
            }
        }

        public Transform GetChild(int index)
        {
            // On a placeholder object, missing children named Child0, Child1 and onward are made
            // up to the index; Unity throws instead.
            if (go.placeholder && !destroyed)
            {
                while (children.Count <= index)
                {
                    GameObject child = new GameObject("Child" + children.Count, true);
                    child.cloned = go.cloned;
                    child.transform.SetParent(this, false);
                }
            }
            if (index < 0 || index >= children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return children[index];
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                // Unity returns null for a missing child, but here a placeholder object makes a
                // child with that name and continues the path.
                if (next == null && current.go.placeholder)
                {
                    GameObject made = new GameObject(part, true);
                    made.cloned = current.go.cloned;
                    made.transform.SetParent(current, false);
                    next = made.transform;
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return Children().GetEnumerator();
        }

        public void SetAsLastSibling()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Add(this);
            }
        }

        public void SetAsFirstSibling()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Insert(0, this);
            }
        }

        public int GetSiblingIndex()
        {
            return parentTransform == null ? 0 : parentTransform.children.IndexOf(this);
        }

        public Vector3 localPosition
        {
            get { return local; }
            set { local = value; }
        }

        public Vector3 position
        {
            // The world position here is the parent's position plus the local one, ignoring the
            // parent's rotation and scale; Unity applies the parent's full transform.
            get { return parentTransform == null ? local : parentTransform.position + local; }
            set { local = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition
        {
            // Here anchoredPosition is simply localPosition; in Unity it is measured from the
            // anchor reference point.
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Rect rect
        {
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }
    }

    public class UnityException : System.Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
