// Stand-in for the Unity engine (5.x API): the hierarchy. Transform keeps local position, rotation
// and scale and its children in sibling order; RectTransform adds a plain size and pivot (no real
// layout: its rect is its sizeDelta).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentField; } }
        public Transform root { get { Transform t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if (parentField != null) parentField.children.Remove(this);
            else EngineHost.roots.Remove(gameObject);
            parentField = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.isAsset) EngineHost.roots.Add(gameObject);
            // Keeps world position and rotation but not world scale. Unity, with
            // worldPositionStays, also adjusts localScale to keep the lossy scale.
            if (worldPositionStays) { position = pos; rotation = rot; }
            EngineHost.ActiveChanged(gameObject, was);
        }

        public void DetachChildren() { foreach (Transform child in children.ToArray()) child.SetParent(null); }

        public int GetSiblingIndex() { return parentField == null ? EngineHost.roots.IndexOf(gameObject) : parentField.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            // Root objects are left where they are, while Unity reorders them among the scene's
            // roots.
            if (parentField == null) return;
            parentField.children.Remove(this);
            parentField.children.Insert(System.Math.Max(0, System.Math.Min(index, parentField.children.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        Vector3 ToParent(Vector3 p) { return localRotation * Vector3.Scale(localScale, p) + localPosition; }
        Vector3 FromParent(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, localScale.z == 0 ? 0 : v.z / localScale.z);
        }
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = ToParent(p);
            return parentField == null ? r : parentField.TransformPoint(r);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            return FromParent(parentField == null ? p : parentField.InverseTransformPoint(p));
        }

        public Vector3 position
        {
            get { return parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
            set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentField == null ? localRotation : parentField.rotation * localRotation; }
            set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        /// <summary>
        /// Unity measures this from the anchors; here it is just the local x and y.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 offsetMax
        {
            // Anchors count as one point at the origin, where Unity measures from the upper-right
            // anchor. For example, a 100x100 rect with pivot 0.5 gives anchoredPosition plus (50,
            // 50).
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta = sizeDelta + d;
                anchoredPosition = anchoredPosition + Vector2.Scale(d, pivot);
            }
        }
    }
}
