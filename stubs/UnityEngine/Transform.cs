// Stand-in for Unity's Transform and RectTransform: hierarchy, local/world position and scale (rotation kept but not applied to positions).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, scale and angles of an object and its place in the hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        private Vector3 angles;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles
        {
            get { return angles; }
            set { angles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
        }

        private static float Wrap(float a)
        {
            a %= 360f;
            return a < 0 ? a + 360f : a;
        }

        public Vector3 eulerAngles
        {
            // Parent and local angles are added axis by axis and the sum is not wrapped; Unity
            // composes rotations and returns angles in 0..360, so the two differ once more than
            // one axis turns or the sum passes 360.
            get { return parentTransform == null ? angles : parentTransform.eulerAngles + angles; }
            set { localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles; }
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        /// <summary>World position: the parent's position plus its scale times the local position.</summary>
        public Vector3 position
        {
            get
            {
                return parentTransform == null ? localPosition
                    : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition);
            }
            set
            {
                localPosition = parentTransform == null ? value
                    : Divide(value - parentTransform.position, parentTransform.lossyScale);
            }
        }

        private static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform)
            {
                return;
            }
            var world = position;
            var scale = lossyScale;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                localScale = p == null ? scale : Divide(scale, p.lossyScale);
            }
            if (p != null && p.gameObject.isPrefab)
            {
                Host.MakePrefab(gameObject);
            }
            Host.Refresh(gameObject);
        }

        public void Translate(Vector3 translation) => position += translation;

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Rotate(Vector3 eulers) => localEulerAngles += eulers;

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    /// <summary>Every transform is one; its rect is sizeDelta centred on the object.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
