// Stand-in for the Unity engine: Transform hierarchy and poses. Headless, no rendering.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Transform parent => parentT;
        /// <summary>
        /// This stub multiplies local scales component by component and ignores parent rotation;
        /// Unity's lossyScale is read from the world matrix, so with a rotated, unevenly scaled
        /// parent the two differ.
        /// </summary>
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Mul(parentT.lossyScale, ls);
        public Vector3 forward => rotation * Vector3.forward;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        internal void Pose(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            lp = position;
            lr = rotation;
            ls = scale;
        }

        public Vector3 position
        {
            get => parentT == null ? lp : parentT.position + parentT.rotation * Vector3.Mul(parentT.lossyScale, lp);
            set => lp = parentT == null ? value : Vector3.Div(Quaternion.Inverse(parentT.rotation) * (value - parentT.position), parentT.lossyScale);
        }

        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentT)) return;
            Vector3 pos = position;
            Vector3 scale = lossyScale;
            Quaternion rot = rotation;
            bool was = go.activeInHierarchy;
            if (parentT != null)
            {
                parentT.children.Remove(this);
            }
            parentT = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                ls = parentT == null ? scale : Vector3.Div(scale, parentT.lossyScale);
            }
            if (was != go.activeInHierarchy)
            {
                Engine.Propagate(go, !was);
            }
        }

        public void LookAt(Vector3 worldPosition) => Look(worldPosition, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => Look(target.position, worldUp);

        void Look(Vector3 point, Vector3 up)
        {
            Vector3 dir = point - position;
            if (dir.sqrMagnitude > 1e-12f)
            {
                rotation = Quaternion.LookRotation(dir, up);
            }
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public Vector3 TransformDirection(float x, float y, float z) => rotation * new Vector3(x, y, z);

        // Enumerates the direct children (a snapshot, so the loop body may reparent them).
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    /// <summary>
    /// RectTransform here adds nothing to Transform, unlike Unity's, which adds anchors, pivot,
    /// size and its own layout rectangle.
    /// </summary>
    public class RectTransform : Transform { }
}
