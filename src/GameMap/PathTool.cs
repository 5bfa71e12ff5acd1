/*
 * Two serializable containers that carry Unity positions through protobuf-net. SVector3 holds
 * three floats matching Vector3, and SVector3Int holds three ints matching Vector3Int. Each one
 * copies values in through Clone or Reset, copies them back out through CloneTo, and compares them
 * exactly with EqualTo.
 */
using UnityEngine;

namespace GameMap
{
    /// <summary>
    /// 单位坐标系
    /// </summary>
    [System.Serializable]
    [ProtoBuf.ProtoContract]
    class SVector3
    {
        /// <summary>
        /// The ProtoMember tags 1 to 3 set the wire order x, y, z, so renumbering them would stop
        /// data saved earlier from reading back correctly.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public float x;
        [ProtoBuf.ProtoMember(2)]
        public float y;
        [ProtoBuf.ProtoMember(3)]
        public float z;

        /// <summary>
        /// Vector3 is a struct, so the target is passed by ref; without ref only a local copy would
        /// be filled.
        /// </summary>
        public void CloneTo(ref Vector3 p)
        {
            p.x = x;
            p.y = y;
            p.z = z;
        }
        /// <summary>
        /// Each call allocates a new instance.
        /// </summary>
        public static SVector3 Clone(Vector3 p)
        {
            SVector3 vp = new SVector3();
            vp.x = p.x;
            vp.y = p.y;
            vp.z = p.z;
            return vp;
        }
        public void Reset(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        public void Reset(Vector3 p)
        {
            this.x = p.x;
            this.y = p.y;
            this.z = p.z;
        }
        /// <summary>
        /// Plain float equality, so values reached by different arithmetic can compare unequal even
        /// when they look the same.
        /// </summary>
        public bool EqualTo(Vector3 p)
        {
            return (this.x == p.x) && (this.y == p.y) && (this.z == p.z);
        }
    }

    /// <summary>
    /// 图块坐标系
    /// </summary>
    [System.Serializable]
    [ProtoBuf.ProtoContract]
    class SVector3Int
    {
        /// <summary>
        /// The same tag order as SVector3, using int fields.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public int x;
        [ProtoBuf.ProtoMember(2)]
        public int y;
        [ProtoBuf.ProtoMember(3)]
        public int z;

        public void CloneTo(ref Vector3Int p)
        {
            p.x = x;
            p.y = y;
            p.z = z;
        }
        public static SVector3Int Clone(Vector3Int p)
        {
            SVector3Int vp = new SVector3Int();
            vp.x = p.x;
            vp.y = p.y;
            vp.z = p.z;
            return vp;
        }
        public void Reset(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
        public void Reset(Vector3Int p)
        {
            this.x = p.x;
            this.y = p.y;
            this.z = p.z;
        }
        public bool EqualTo(Vector3Int p)
        {
            return (this.x == p.x) && (this.y == p.y) && (this.z == p.z);
        }
    }
}
