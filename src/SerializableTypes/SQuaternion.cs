/*
 * Serializable four-float rotation that converts implicitly to and from Unity's Quaternion, so
 * save data can hold rotations as plain fields and be assigned directly from a transform.
 */
using System;

namespace SerializableTypes
{
    [Serializable]
    public struct SQuaternion
    {
        public SQuaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public override string ToString()
        {
            return string.Format("[{0}, {1}, {2}, {3}]", x, y, z, w);
        }

        public float x;
        public float y;
        public float z;
        public float w;

        /// <summary>
        /// Both conversions copy the components in x, y, z, w order, so a round trip returns the
        /// same four values.
        /// </summary>
        public static implicit operator UnityEngine.Quaternion(SQuaternion s)
        {
            return new UnityEngine.Quaternion(s.x, s.y, s.z, s.w);
        }

        public static implicit operator SQuaternion(UnityEngine.Quaternion q)
        {
            return new SQuaternion(q.x, q.y, q.z, q.w);
        }
    }
}
