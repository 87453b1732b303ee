// Stands in for UnityEngine.Transform: the parent/child tree of GameObjects with local position, rotation
// and scale, and the world values computed from them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                rotation = rot;
                position = pos;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.ActiveChanged(gameObject, wasActive);
            Engine.ParentChanged(gameObject);
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentValue != null) t = t.parentValue;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }
        /// <summary>
        /// A bad index throws the list's ArgumentOutOfRangeException here; Unity throws a
        /// UnityException reporting that the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }


        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                    if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Vector3 position
        {
            get { return parentValue != null ? parentValue.TransformPoint(localPosition) : localPosition; }
            set { localPosition = parentValue != null ? parentValue.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentValue != null ? parentValue.rotation * localRotation : localRotation; }
            set { localRotation = parentValue != null ? Quaternion.Inverse(parentValue.rotation) * value : value; }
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

        public Vector3 lossyScale
        {
            get { return parentValue != null ? Vector3.Scale(parentValue.lossyScale, localScale) : localScale; }
        }


        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 world = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return parentValue != null ? parentValue.TransformPoint(world) : world;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentValue != null ? parentValue.InverseTransformPoint(p) : p;
            Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }



        public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }

    }
}
