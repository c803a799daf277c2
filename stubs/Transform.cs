// Stand-in for Unity's Transform and RectTransform: a parent/child hierarchy with local position,
// rotation and scale, and world values composed through the parents.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 position = this.position;
            Quaternion rotation = this.rotation;
            bool wasActive = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
            }
            if (wasActive != gameObject.activeInHierarchy) Engine.HierarchyActiveChanged(gameObject, !wasActive);
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        /// <summary>
        /// Applies the product of local scales before the world rotation. For a rotated child of a
        /// non-uniformly scaled parent this gives a different point from Unity, which applies the
        /// full matrix.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        // Swaps this transform for a RectTransform in place, as Unity does for UI objects.
        internal void BecomeRect()
        {
            var rect = new RectTransform { gameObject = gameObject, name = name, localPosition = localPosition, localRotation = localRotation, localScale = localScale };
            rect.parentTransform = parentTransform;
            rect.children = children;
            foreach (Transform child in children) child.parentTransform = rect;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(this)] = rect;
            gameObject.components[0] = rect;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        /// <summary>
        /// Here this is a plain field that is not linked to localPosition, unlike Unity's
        /// anchoredPosition.
        /// </summary>
        public Vector2 anchoredPosition;
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
