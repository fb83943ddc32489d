// Stand-in for the Unity engine's Transform and RectTransform: position, rotation and scale along
// the parent chain. Not the engine: a plain replacement that lets the scripts run.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each transform keeps a local position, rotation and scale and a parent link; world position
    /// and rotation are rebuilt up the parent chain on every read and solved back into local values
    /// on every write.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Quaternion localRotation = Quaternion.identity;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; }

        public Transform()
        {
            localScale = new Vector3(1f, 1f, 1f);
        }

        public Vector3 position
        {
            // This stub leaves out the parents' scale, unlike Unity, where it also scales
            // localPosition.
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Transform parent { get { return parentTransform; } }
        public Transform root { get { return parent == null ? this : parent.root; } }

        // The world position and rotation stay as they were, as in the engine.
        public void SetParent(Transform newParent)
        {
            bool wasActive = gameObject.activeInHierarchy;
            var worldPosition = position;
            var worldRotation = rotation;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
            if (wasActive != gameObject.activeInHierarchy)
                gameObject.Propagate(!wasActive);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetAsFirstSibling()
        {
            if (parent == null)
                return;
            parent.children.Remove(this);
            parent.children.Insert(0, this);
        }

        public void SetAsLastSibling()
        {
            if (parent == null)
                return;
            parent.children.Remove(this);
            parent.children.Add(this);
        }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }

        internal void CopyLocal(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
        }

        internal void TakeOver(Transform other)
        {
            CopyLocal(other);
            if (other.parent != null)
                other.parent.children[other.parent.children.IndexOf(other)] = this;
            parentTransform = other.parent;
            foreach (var child in other.children)
            {
                child.parentTransform = this;
                children.Add(child);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
    }
}
