// The engine stand-in: Transform, the tree of the scene (parent, children, Find("a/b")) with local
// position, Euler rotation and scale, and the world position through the parents' position,
// rotation and scale; RectTransform, the UI transform (anchoredPosition, sizeDelta, offsets).
using System;
using System.Collections.Generic;
using System.Linq;
using Num = System.Numerics;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionValue;
        Vector3 localEulerValue;
        Vector3 localScaleValue = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        // Read back in 0..360, as the engine does.
        public Vector3 localEulerAngles
        {
            get { return new Vector3(Degrees(localEulerValue.x), Degrees(localEulerValue.y), Degrees(localEulerValue.z)); }
            set { localEulerValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
            set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Vector3 lossyScale
        {
            // Multiplies the scales axis by axis and ignores the rotation between levels. The
            // engine derives lossy scale from the world matrix, so under a rotated parent with
            // unequal axes the two values can differ.
            get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
        }

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentValue != null)
                {
                    t = t.parentValue;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index outside 0..childCount-1 throws the list's ArgumentOutOfRangeException here,
            // whereas the engine throws its own UnityException for a child out of bounds.
            return children[index];
        }

        // Each part of the path names a direct child, inactive ones included.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.owner.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.parentValue)
            {
                if (t == other)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        // worldPositionStays keeps the world position, rotation and scale, as the engine does.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentValue))
            {
                return;
            }
            Vector3 worldPosition = position;
            Num.Quaternion oldParentRotation = ParentRotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = owner.activeInHierarchy;

            if (parentValue != null)
            {
                parentValue.children.Remove(this);
            }
            parentValue = p;
            if (p != null)
            {
                p.children.Add(this);
            }

            if (worldPositionStays)
            {
                position = worldPosition;
                Num.Quaternion newParentRotation = ParentRotation;
                if (newParentRotation != oldParentRotation)
                {
                    localEulerValue = ToEuler(Num.Quaternion.Inverse(newParentRotation) * oldParentRotation * FromEuler(localEulerValue));
                }
                Vector3 parentScale = p == null ? Vector3.one : p.lossyScale;
                localScaleValue = new Vector3(Ratio(worldScale.x, parentScale.x, localScaleValue.x),
                    Ratio(worldScale.y, parentScale.y, localScaleValue.y), Ratio(worldScale.z, parentScale.z, localScaleValue.z));
            }
            EngineHost.HierarchyChanged(owner, wasActive);
        }

        // From this transform's local space to the world.
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localPositionValue + Rotate(FromEuler(localEulerValue), Vector3.Scale(localScaleValue, point));
            return parentValue == null ? p : parentValue.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parentValue == null ? point : parentValue.InverseTransformPoint(point);
            p = Rotate(Num.Quaternion.Inverse(FromEuler(localEulerValue)), p - localPositionValue);
            return new Vector3(Ratio(p.x, localScaleValue.x, 0), Ratio(p.y, localScaleValue.y, 0), Ratio(p.z, localScaleValue.z, 0));
        }

        internal Num.Quaternion WorldRotation
        {
            get { return ParentRotation * FromEuler(localEulerValue); }
        }

        Num.Quaternion ParentRotation
        {
            get { return parentValue == null ? Num.Quaternion.Identity : parentValue.WorldRotation; }
        }

        internal void CopyLocal(Transform from)
        {
            localPositionValue = from.localPositionValue;
            localEulerValue = from.localEulerValue;
            localScaleValue = from.localScaleValue;
            if (this is RectTransform to && from is RectTransform rect)
            {
                to.sizeDelta = rect.sizeDelta;
            }
        }

        static float Degrees(float angle)
        {
            angle %= 360f;
            return angle < 0 ? angle + 360f : angle;
        }

        static float Ratio(float value, float by, float ifZero)
        {
            return by == 0 ? ifZero : value / by;
        }

        static Vector3 Rotate(Num.Quaternion q, Vector3 v)
        {
            if (q.IsIdentity)
            {
                return v;
            }
            Num.Vector3 r = Num.Vector3.Transform(new Num.Vector3(v.x, v.y, v.z), q);
            return new Vector3(r.X, r.Y, r.Z);
        }

        // The engine's Euler order: z first, then x, then y.
        static Num.Quaternion FromEuler(Vector3 euler)
        {
            if (euler.x == 0 && euler.y == 0 && euler.z == 0)
            {
                return Num.Quaternion.Identity;
            }
            const float rad = (float)(Math.PI / 180);
            Num.Quaternion z = Num.Quaternion.CreateFromAxisAngle(Num.Vector3.UnitZ, euler.z * rad);
            Num.Quaternion x = Num.Quaternion.CreateFromAxisAngle(Num.Vector3.UnitX, euler.x * rad);
            Num.Quaternion y = Num.Quaternion.CreateFromAxisAngle(Num.Vector3.UnitY, euler.y * rad);
            return Num.Quaternion.Concatenate(Num.Quaternion.Concatenate(z, x), y);
        }

        static Vector3 ToEuler(Num.Quaternion q)
        {
            Num.Vector3 ex = Num.Vector3.Transform(Num.Vector3.UnitX, q);
            Num.Vector3 ey = Num.Vector3.Transform(Num.Vector3.UnitY, q);
            Num.Vector3 ez = Num.Vector3.Transform(Num.Vector3.UnitZ, q);
            const double deg = 180 / Math.PI;
            double x = Math.Asin(Math.Clamp(-ez.Y, -1f, 1f));
            double y, z;
            if (Math.Abs(ez.Y) < 0.9999f)
            {
                y = Math.Atan2(ez.X, ez.Z);
                z = Math.Atan2(ex.Y, ey.Y);
            }
            else
            {
                y = Math.Atan2(-ex.Z, ex.X);
                z = 0;
            }
            return new Vector3(Degrees((float)(x * deg)), Degrees((float)(y * deg)), Degrees((float)(z * deg)));
        }
    }

    // Anchors are taken at the parent's centre: anchoredPosition is the local position's x and y.
    // The pivot is at the centre.
    public sealed class RectTransform : Transform
    {
        static readonly Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }
    }
}
