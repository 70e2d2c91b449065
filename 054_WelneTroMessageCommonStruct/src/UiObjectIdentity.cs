/*
 * Defines object identities and small message records. UiObjectIdentity packs a class ID and an
 * object ID into 8 bytes. UiObjectIdentityWithServerNO embeds those 8 bytes and appends a 4-byte
 * server number, giving 12. Equality and the hash code both use the same two identity parts, so
 * the identity can serve as a dictionary key. The remaining classes only group identities with
 * result codes, move targets or property values.
 */
using System;
using System.IO;
using WelneTro.UiObject;

namespace WelneTro.MessageCommonStruct
{
    /// <summary>
    /// 对象标识: 类ID + 对象ID, 在消息中占8个字节
    /// </summary>
    public struct UiObjectIdentity
    {
        /// <summary>
        /// Calling this() zero-initialises the struct so the auto-property setters can be used in
        /// the body.
        /// </summary>
        public UiObjectIdentity(UiClassID classId, int id)
            : this()
        {
            this.ClassId = classId;
            this.Id = id;
        }

        /// <summary>
        /// 类ID
        /// </summary>
        public UiClassID ClassId { get; set; }

        /// <summary>
        /// 对象ID
        /// </summary>
        public int Id { get; set; }

        public byte[] ToBytes()
        {
            // Bytes 0-3 hold the class ID and bytes 4-7 the object ID, in BitConverter's machine
            // byte order. On a little-endian machine, class 0x10 with ID 5 gives 10 00 00 00 05 00
            // 00 00.
            byte[] bytes = new byte[8];
            Buffer.BlockCopy(BitConverter.GetBytes((int)this.ClassId), 0, bytes, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(this.Id), 0, bytes, 4, 4);
            return bytes;
        }

        public override string ToString()
        {
            // The class ID is shown in hex and the object ID in decimal: class 0x1A with ID 5
            // gives "0x1A:5".
            return string.Format("0x{0:X}:{1}", (int)this.ClassId, this.Id);
        }

        public static bool operator ==(UiObjectIdentity left, UiObjectIdentity right)
        {
            return left.ClassId == right.ClassId && left.Id == right.Id;
        }

        public static bool operator !=(UiObjectIdentity left, UiObjectIdentity right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            // Null or a boxed value of any other type is never equal.
            return obj is UiObjectIdentity && this == (UiObjectIdentity)obj;
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as ==, so equal identities always hash equally. The
            // multiplier spreads the class ID before the XOR with the ID.
            return ((int)this.ClassId * 397) ^ this.Id;
        }
    }

    /// <summary>
    /// 带服务器编号的对象标识, 在消息中占12个字节
    /// </summary>
    public struct UiObjectIdentityWithServerNO
    {
        public UiObjectIdentityWithServerNO(UiObjectIdentity objectIdentity, UiServerNO serverNO)
            : this()
        {
            this.ObjectIdentity = objectIdentity;
            this.ServerNO = serverNO;
        }

        public UiObjectIdentity ObjectIdentity { get; set; }

        public UiServerNO ServerNO { get; set; }

        public byte[] ToBytes()
        {
            // Bytes 0-7 follow UiObjectIdentity.ToBytes and bytes 8-11 hold the server number
            // value.
            byte[] bytes = new byte[12];
            Buffer.BlockCopy(this.ObjectIdentity.ToBytes(), 0, bytes, 0, 8);
            Buffer.BlockCopy(BitConverter.GetBytes(this.ServerNO.Value), 0, bytes, 8, 4);
            return bytes;
        }
    }

    /// <summary>
    /// 操作结果: 对象标识, 服务器ID, 结果码
    /// </summary>
    public struct OperatingResultsStruct
    {
        public UiObjectIdentity ObjectIdentity;
        public int nServerID;
        public ResponseError OperationResult;
    }

    /// <summary>
    /// 获取子对象时指定的子对象类型
    /// </summary>
    public class GetSpecialSubObjectsType
    {
        /// <summary>
        /// 子对象的类ID
        /// </summary>
        public UiClassID ClassID { get; set; }

        /// <summary>
        /// 是否包括派生类
        /// </summary>
        public bool IsDerivedClass { get; set; }
    }

    /// <summary>
    /// 移动对象: 从一个父对象移到另一个父对象
    /// </summary>
    public class MoveObjectIdentityInfo
    {
        /// <summary>
        /// Each of the three objects carries its own server number, and ReturnError holds the
        /// result code for the move.
        /// </summary>
        public UiObjectIdentityWithServerNO DraggingObjectInfo { get; set; }

        public UiObjectIdentityWithServerNO MoveToParentObjectInfo { get; set; }

        public UiObjectIdentityWithServerNO DeleteParentObjectInfo { get; set; }

        public ResponseError ReturnError { get; set; }
    }

    /// <summary>
    /// 对象的一个属性值
    /// </summary>
    public class UiObjectPropertyStuct
    {
        public UiClassID ClassID { get; set; }

        public int ID { get; set; }

        public int PropertyID { get; set; }

        /// <summary>
        /// The value is untyped, so a reader casts it to whatever type goes with PropertyID.
        /// </summary>
        public object PropertyValue { get; set; }
    }
}
