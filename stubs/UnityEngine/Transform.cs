// Stand-in for the engine's Transform: local position, rotation and scale under a parent; world values derived from them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component, IEnumerable
    {
        Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get { return parentValue is null ? localPosition : parentValue.TransformPoint(localPosition); }
            set { localPosition = parentValue is null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue is null ? localRotation : parentValue.rotation * localRotation; }
            set { localRotation = parentValue is null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        // Like the engine's, only exact while no parent is both rotated and scaled unevenly.
        public Vector3 lossyScale
        {
            get { return parentValue is null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parentValue is null ? local : parentValue.localToWorldMatrix * local;
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            var p = localPosition + localRotation * Vector3.Scale(localScale, position);
            return parentValue is null ? p : parentValue.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            if (!(parentValue is null))
                position = parentValue.InverseTransformPoint(position);
            return Unscale(Quaternion.Inverse(localRotation) * (position - localPosition));
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            var v = localRotation * Vector3.Scale(localScale, vector);
            return parentValue is null ? v : parentValue.TransformVector(v);
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            if (!(parentValue is null))
                vector = parentValue.InverseTransformVector(vector);
            return Unscale(Quaternion.Inverse(localRotation) * vector);
        }

        Vector3 Unscale(Vector3 v)
        {
            var s = localScale;
            return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var direction = worldPosition - position;
            if (direction != Vector3.zero)
                rotation = Quaternion.LookRotation(direction, worldUp);
        }

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentValue is null ? this : parentValue.root; }
        }

        // With worldPositionStays the world position, rotation and (roughly) scale are kept; moving under an inactive
        // parent or out of one changes the active state as in the engine.
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(parent, parentValue))
                return;
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            SetParentOnly(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = parent is null ? worldScale : Vector3.Scale(worldScale, Inverse(parent.lossyScale));
            }
            EngineLoop.ActiveChanged(gameObject, was);
        }

        static Vector3 Inverse(Vector3 s)
        {
            return new Vector3(1f / s.x, 1f / s.y, 1f / s.z);
        }

        internal void SetParentOnly(Transform parent)
        {
            parentValue?.children.Remove(this);
            parentValue = parent;
            parent?.children.Add(this);
        }

        public int childCount
        {
            get { return children.Count; }
        }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where the
        /// engine throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index)
        {
            return children[index];
        }

        // By index, as the engine's: children moved away while enumerating are skipped, not an error.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
                yield return children[i];
        }

        // Direct children by name, or a path "a/b/c"; inactive ones too.
        public Transform Find(string name)
        {
            return FindPath(name.Split('/'), 0);
        }

        internal Transform FindPath(string[] parts, int index)
        {
            if (index == parts.Length)
                return this;
            foreach (var child in children)
            {
                if (child.name != parts[index])
                    continue;
                var found = child.FindPath(parts, index + 1);
                if (!(found is null))
                    return found;
            }
            return null;
        }
    }
}
