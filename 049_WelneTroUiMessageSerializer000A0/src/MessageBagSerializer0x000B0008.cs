/*
 * Turns server replies and notices into UiMessageBag objects, and also writes the heartbeat
 * request. Each ParseBody creates a bag from the header, then reads bodyBytes with ParseUtility
 * readers that share one cursor, Top. Top is passed by ref so each read moves it past what it
 * consumed, which makes the order of reads the wire layout. Results go into MessageData in a fixed
 * order that consumers index by position. Several parsers read the body only when
 * ResultCodeEnumJudgeHelper reports success for head.ErrorCode. Variable-length blocks are checked
 * against the remaining bytes and throw InvalidDataException when the length does not fit.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using WelneTro.UiMessage;
using System.Linq;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000B0009 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.loginUserLoginShowAcknowledge };
            }
        }


        /// <summary>
        /// 解析返回的消息体，无数据
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="bodyBytes">消息体字节数组</param>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // No body field is read; the bag carries the header alone.
            UiMessageBag bag = new UiMessageBag(head);

            return bag;
        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    internal class MessageBagSerializer0x000B0008 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.loginUserLoginShowResponse };
            }
        }


        /// <summary>
        /// 解析返回的消息体
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="bodyBytes">消息体字节数组</param>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            // Top is the byte offset into bodyBytes. Each Read call below starts at Top and moves
            // it forward, so the calls cannot be reordered without changing the layout.
            int Top = 0;

            // MessageData[0] and MessageData[1] are the two leading ints.
            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref Top));

            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref Top));

            // The 16-byte block is stored as MessageData[2] and is also reused below to build a
            // 20-byte key.
            byte[] bin = ParseUtility.ReadByteArray(bodyBytes, ref Top, 16);

            bag.MessageData.Add(bin);

            // This list becomes MessageData[3]. It holds, in order: the long read next, the
            // 20-byte key, the private byte block and the DateTime.
            List<object> github = new List<object>();

            github.Add(ParseUtility.ReadInt64(bodyBytes, ref Top));

            int objectCount = ParseUtility.ReadInt32(bodyBytes, ref Top);

            // Array.Resize keeps bin at exactly 16 bytes before the count is appended. It pads
            // with zeros or truncates if the array had another length.
            Array.Resize(ref bin, 16);

            // BitConverter uses the machine's byte order. On a little-endian machine a count of 5
            // appends 05 00 00 00, giving a 20-byte array whose last four bytes hold the count.
            // Concat builds a new array, so the 16-byte array already stored in MessageData[2]
            // keeps its contents.
            byte[] suffix = BitConverter.GetBytes(objectCount);
            bin = bin.Concat<byte>(suffix).ToArray();

            github.Add(bin);

            // The count is also the length of the private block, so it must be non-negative and
            // fit in the bytes left. For example, with 24 bytes remaining, a count of 30 or of -1
            // throws before ReadByteArray is called, while 10 is accepted.
            if (objectCount < 0 || objectCount > bodyBytes.Length - Top)
            {
                throw new InvalidDataException("Invalid data length in message body.");
            }

            byte[] binPrivate = ParseUtility.ReadByteArray(bodyBytes, ref Top, objectCount);

            github.Add(binPrivate);

            // The DateTime is read after the private block, so its position depends on
            // objectCount.
            github.Add(ParseUtility.ReadDateTime(bodyBytes, ref Top));

            bag.MessageData.Add(github);
            return bag;
        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000B0007 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.loginUserLoginShowSynchronize };
            }
        }


        /// <summary>
        /// 解析返回的消息体
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="bodyBytes">消息体字节数组</param>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            int Top = 0;

            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref Top));

            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref Top));

            // cout entries follow, each made of a 16-byte block, a long index and an edit
            // DateTime, read in that order. A count of zero or less leaves the list empty, and the
            // list still becomes MessageData[2].
            int cout = ParseUtility.ReadInt32(bodyBytes, ref Top);

            List<UiMessageCommonStruct.MapSimpleData> mapSimpleDatas = new List<UiMessageCommonStruct.MapSimpleData>();

            for (int i = 0; i < cout; i++)
            {
                UiMessageCommonStruct.MapSimpleData mapSimpleData = new UiMessageCommonStruct.MapSimpleData();
                mapSimpleData.MapBindingCellData = ParseUtility.ReadByteArray(bodyBytes, ref Top, 16);
                mapSimpleData.IndexID = ParseUtility.ReadInt64(bodyBytes, ref Top);
                mapSimpleData.EditCellDataTime = ParseUtility.ReadDateTime(bodyBytes, ref Top);
                mapSimpleDatas.Add(mapSimpleData);
            }

            bag.MessageData.Add(mapSimpleDatas);
            return bag;
        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000B0203 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.downloadGISObjectInfoAcknowledge0203 };
            }
        }


        /// <summary>
        /// 解析返回的消息体
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="bodyBytes">消息体字节数组</param>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            // On a failure code the body is not read, and this method adds nothing to MessageData.
            if (MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int Top;

                Top = 0;
                // The identity is read first. Its byte size is set by
                // ReadUiObjectIdentityWithServerNO, and every later offset depends on it.
                MessageCommonStruct.UiObjectIdentityWithServerNO objectIdentityWithServerNO = ParseUtility.ReadUiObjectIdentityWithServerNO(bodyBytes, ref Top);

                int objectClassID = ParseUtility.ReadInt32(bodyBytes, ref Top);  //对象类型编号
                int ObjectID = ParseUtility.ReadInt32(bodyBytes, ref Top);   //对象Id
                int ServerNOValue = ParseUtility.ReadInt32(bodyBytes, ref Top);      //服务器参数，我们引擎和Ui编辑器没有服务器概念。

                // The predecessor class and object IDs are later stored in AttributeClassID and
                // AttributeID of the result.
                int precedeClassId = ParseUtility.ReadInt32(bodyBytes, ref Top);             //先辈类型编号
                int precedeObjectId = ParseUtility.ReadInt32(bodyBytes, ref Top);            //先辈编号
                long index = ParseUtility.ReadInt64(bodyBytes, ref Top);                   //数据编号
                DateTime lastmodifyTime = ParseUtility.ReadDateTime(bodyBytes, ref Top); //最后修改数据时间

                int length = ParseUtility.ReadInt32(bodyBytes, ref Top);                  //参数数据长度

                // length must lie between 0 and the number of bytes left after it; otherwise
                // InvalidDataException is thrown before ReadByteArray is called.
                if (length < 0 || length > bodyBytes.Length - Top)
                {
                    throw new InvalidDataException("Invalid data length in message body.");
                }

                byte[] paramData = ParseUtility.ReadByteArray(bodyBytes, ref Top, length); // 参数数据


                UiMessageCommonStruct.MapGisSimpleData simpleData = new UiMessageCommonStruct.MapGisSimpleData();

                simpleData.ObjectClassID = objectClassID;
                simpleData.ObjectID = ObjectID;
                simpleData.ServerNOValue = ServerNOValue;
                simpleData.AttributeClassID = precedeClassId;
                simpleData.AttributeID = precedeObjectId;
                simpleData.Index = index;
                simpleData.LastModifiedDateTime = lastmodifyTime;
                simpleData.ParamData = paramData;

                // In the result, MessageData[0] is the identity and MessageData[1] is the filled
                // MapGisSimpleData.
                bag.MessageData.Add(objectIdentityWithServerNO);
                bag.MessageData.Add(simpleData);
            }
            return bag;
        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000AF003 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.gisObjectChangedNotice };
            }
        }


        /// <summary>
        /// 解析返回的消息体
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="bodyBytes">消息体字节数组</param>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            if (MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int Top = 0;

                UiMessageCommonStruct.GISMapItemChangedInfo mapItem3DChangedInfo;
                byte[] bin;
                // The notice begins with a fixed-size block whose length is the marshaled size of
                // GISMapItemChangedInfo. The sender's bytes must therefore match that type's
                // declared field layout exactly.
                int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(UiMessageCommonStruct.GISMapItemChangedInfo));
                bin = ParseUtility.ReadByteArray(bodyBytes, ref Top, size);
                unsafe
                {
                    // fixed pins bin so the garbage collector cannot move it while PtrToStructure
                    // copies the bytes into a new GISMapItemChangedInfo. The as cast yields null
                    // if the returned object is not of that type.
                    fixed (byte* p = bin)
                    {
                        mapItem3DChangedInfo = System.Runtime.InteropServices.Marshal.PtrToStructure((System.IntPtr)p,
                                                                                typeof(UiMessageCommonStruct.GISMapItemChangedInfo)) as UiMessageCommonStruct.GISMapItemChangedInfo;
                    }
                }
                // The server data version int comes straight after the structure bytes. The
                // structure becomes MessageData[0] and the version MessageData[1].
                int serverDataVersionNO = ParseUtility.ReadInt32(bodyBytes, ref Top);

                bag.MessageData.Add(mapItem3DChangedInfo);
                bag.MessageData.Add(serverDataVersionNO);

            }
            return bag;
        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000B0006 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.requestUiClassLibraryListAcknowledge };
            }
        }


        /// <summary>
        /// 解析返回的消息体
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="bodyBytes">消息体字节数组</param>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            int Top = 0;

            // MessageData receives the class ID, an int and the pair count, in that order; the
            // pair list then becomes MessageData[3].
            bag.MessageData.Add(ParseUtility.ReadUiClassID(bodyBytes, ref Top));

            bag.MessageData.Add(ParseUtility.ReadInt32(bodyBytes, ref Top));

            int count = ParseUtility.ReadInt32(bodyBytes, ref Top);

            bag.MessageData.Add(count);

            List<byte[]> mapSimpleDatas = new List<byte[]>();

            for (int i = 0; i < count; i++)
            {
                // Each pair starts with a 20-byte key. The data length is not a separate field: it
                // is taken from the key's own last four bytes.
                byte[] key = ParseUtility.ReadByteArray(bodyBytes, ref Top, 20);
                mapSimpleDatas.Add(key);

                // Top has just moved past the key, so Top - 4 points at key bytes 16 to 19, which
                // are decoded in the machine's byte order. For example, a key ending in 08 00 00
                // 00 on a little-endian machine makes the next 8 bytes the data block. The list
                // ends up alternating key, data, key, data.
                int buffSize = BitConverter.ToInt32(bodyBytes, Top - 4);

                // A negative or oversized length throws InvalidDataException before the data is
                // read.
                if (buffSize < 0 || buffSize > bodyBytes.Length - Top)
                {
                    throw new InvalidDataException("Invalid data length in message body.");
                }

                mapSimpleDatas.Add(ParseUtility.ReadByteArray(bodyBytes, ref Top, buffSize));

            }

            bag.MessageData.Add(mapSimpleDatas);

            return bag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {

        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000B0202 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.downloadMapLogicObjectInfoAcknowledge0202 };
            }
        }


        /// <summary>
        /// 解析返回的消息体
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="bodyBytes">消息体字节数组</param>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            if (MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {

            }
            return bag;
        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000B0104 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.downloadUiObjectInfoAcknowledge0104 };
            }
        }


        /// <summary>
        /// 解析返回的消息体
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="bodyBytes">消息体字节数组</param>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            if (MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int Top;

                Top = 0;
                MessageCommonStruct.UiObjectIdentityWithServerNO objectIdentityWithServerNO = ParseUtility.ReadUiObjectIdentityWithServerNO(bodyBytes, ref Top);

                int objectClassID = ParseUtility.ReadInt32(bodyBytes, ref Top);  //对象类型编号
                int ObjectID = ParseUtility.ReadInt32(bodyBytes, ref Top);   //对象Id
                int ServerNOValue = ParseUtility.ReadInt32(bodyBytes, ref Top);      //服务器参数，我们引擎和Ui编辑器没有服务器概念。

                int precedeClassId = ParseUtility.ReadInt32(bodyBytes, ref Top);             //先辈类型编号
                int precedeObjectId = ParseUtility.ReadInt32(bodyBytes, ref Top);            //先辈编号
                long index = ParseUtility.ReadInt64(bodyBytes, ref Top);                   //数据编号
                // Unlike 0x000B0203, an md5 string sits between the index and the DateTime. Every
                // later field therefore shifts by the string's encoded size, and the two layouts
                // are not interchangeable.
                string md5 = ParseUtility.ReadString(bodyBytes, ref Top);                  //md5

                DateTime lastmodifyTime = ParseUtility.ReadDateTime(bodyBytes, ref Top); //最后修改数据时间

                int length = ParseUtility.ReadInt32(bodyBytes, ref Top);                  //参数数据长度

                if (length < 0 || length > bodyBytes.Length - Top)
                {
                    throw new InvalidDataException("Invalid data length in message body.");
                }

                byte[] paramData = ParseUtility.ReadByteArray(bodyBytes, ref Top, length); // 参数数据

                // The fields go into a Map3DSimpleData, again with the predecessor IDs stored as
                // AttributeClassID and AttributeID. MessageData[0] is the identity and
                // MessageData[1] is this object.
                UiMessageCommonStruct.Map3DSimpleData simpleData = new UiMessageCommonStruct.Map3DSimpleData();

                simpleData.ObjectClassID = objectClassID;
                simpleData.ObjectID = ObjectID;
                simpleData.ServerNOValue = ServerNOValue;
                simpleData.AttributeClassID = precedeClassId;
                simpleData.AttributeID = precedeObjectId;
                simpleData.Index = index;
                simpleData.MD5 = md5;
                simpleData.LastModifiedDateTime = lastmodifyTime;
                simpleData.ParamData = paramData;

                bag.MessageData.Add(objectIdentityWithServerNO);
                bag.MessageData.Add(simpleData);
            }
            return bag;
        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000AF002 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.muiObjectChangedNotice };
            }
        }


        /// <summary>
        /// 解析返回的消息体
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="bodyBytes">消息体字节数组</param>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            if (MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int Top = 0;

                UiMessageCommonStruct.MapItem3DChangedInfo mapItem3DChangedInfo;
                byte[] bin;
                // Uses the same scheme as 0x000AF003, but with MapItem3DChangedInfo as the
                // fixed-size leading block. The bytes must match its marshaled layout, and the
                // version int follows them.
                int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(UiMessageCommonStruct.MapItem3DChangedInfo));
                bin = ParseUtility.ReadByteArray(bodyBytes, ref Top, size);
                unsafe
                {
                    fixed (byte* p = bin)
                    {
                        mapItem3DChangedInfo = System.Runtime.InteropServices.Marshal.PtrToStructure((System.IntPtr)p,
                                                                                typeof(UiMessageCommonStruct.MapItem3DChangedInfo)) as UiMessageCommonStruct.MapItem3DChangedInfo;
                    }
                }
                int serverDataVersionNO = ParseUtility.ReadInt32(bodyBytes, ref Top);

                bag.MessageData.Add(mapItem3DChangedInfo);
                bag.MessageData.Add(serverDataVersionNO);

            }
            return bag;
        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000B0005 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.checkDynamicUiObjectUpdateAcknowledge };
            }
        }


        /// <summary>
        /// 解析返回的消息体
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="bodyBytes">消息体字节数组</param>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag bag = new UiMessageBag(head);

            return bag;
        }

        public override void ToBytes(UiMessageBag bag, Stream stream)
        {

        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000A000A : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4ｂｉｔ为是否压包，然后1ｂｉｔ为包类别指示符，接着1ｂｉｔ为业务模块号，最后10ｂｉｔ为具体命令定义处的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.messageHeartbeatingRequest  };
            }
        }

        /// <summary>
        /// 把数据序列化成字节数组
        /// </summary>
        /// <param name="bag">执行数据</param>
        /// <param name="stream">传入的流</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Writes two boxed ints and then the byte array at index 2, in that order. The
            // (byte[]) cast throws InvalidCastException if index 2 holds another type, while null
            // passes the cast.
            ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);

            ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);

            ParseUtility.WriteObject(stream, (byte[])bag.MessageData[2]);
        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000B0201 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.downloadMapGISObjectInfoAcknowledge0201 };
            }
        }


        /// <summary>
        /// 解析返回的消息体
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="bodyBytes">消息体字节数组</param>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // Neither branch below reads bodyBytes; the returned bag holds only the header.
            UiMessageBag bag = new UiMessageBag(head);

            if (MessageCommonStruct.ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                
            }
            return bag;
        }
    }
}
