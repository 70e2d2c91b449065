/*
 * Builds the bodies of outgoing request messages. Each class reports one command ID through
 * SerializeCommandIDs. Its ToBytes takes values by position from bag.MessageData and writes them
 * to the stream with ParseUtility.WriteObject. The write order is the body layout, so callers must
 * fill MessageData in the index order and with the exact boxed types each class casts to. The
 * classes for 0x0202, 0x0201, 0x0102 and 0x0101 write the same five-field prefix: object identity,
 * map identity, operate mode, client machine type and long index. 0x0201 and 0x0101 then append
 * optional length-prefixed byte blocks.
 */
using System.Collections.Generic;
using System.IO;

using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using WelneTro;

namespace WelneTro.UiMessageSerializer000A_000B
{
    /// <summary>
    /// 构件向服务器请求中台DLL信息列表协议序列化器，请求包
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000A0006 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                // Each read builds a new one-element array holding only the
                // requestUiClassLibraryList value, so a caller changing the returned array affects
                // no other caller.
                return new int[] { (int)CommandID.requestUiClassLibraryList };
            }
        }

        /// <summary>
        /// 把数据序列化成字节数组
        /// </summary>
        /// <param name="bag">执行数据</param>
        /// <param name="stream">传入的流</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {

            // MessageData must hold boxed ints at indexes 0 and 1. Unboxing with (int) throws
            // InvalidCastException for any other boxed type, such as a long, and
            // NullReferenceException for null. Index 0 is written before index 1, and that order
            // is the body layout.
            ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);

            ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);

        }

        /// <summary>
        /// 把字节数组反序列化成服务端发送来的消息
        /// </summary>
        /// <param name="head">消息头</param>
        /// <param name="bodyBytes">消息体</param>
        /// <returns>返回的对象</returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return null;
        }
    }

    /// <summary>
    /// 构件向服务器请求对象模板服务
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000A0203 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4ｂｉｔ为是否压包，然后1ｂｉｔ为包类别指示符，接着1ｂｉｔ为业务模块号，最后10ｂｉｔ为具体命令定义处的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.downloadGISObjectInfoBag0203};
            }
        }

        /// <summary>
        /// 把数据序列化成字节数组
        /// </summary>
        /// <param name="bag">执行数据</param>
        /// <param name="stream">传入的流</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Index 0 must be a UiObjectIdentityWithServerNO and index 1 a boxed long. A boxed int
            // at index 1 fails the (long) unbox even though the value would fit.
            MessageCommonStruct.UiObjectIdentityWithServerNO objectIdentityWithSeverNO = (MessageCommonStruct.UiObjectIdentityWithServerNO)bag.MessageData[0];
            long index = (long)bag.MessageData[1];

            // The identity goes first and the long index second; a reader must take the fields in
            // this same order.
            ParseUtility.WriteObject(stream, objectIdentityWithSeverNO);

            ParseUtility.WriteObject(stream, index);
        }
    }

    /// <summary>
    /// Writes the same body as MessageBagSerializer0x000A0203, an identity followed by a long
    /// index, but reports the downloadUiObjectInfoBag0104 command.
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000A0104 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4ｂｉｔ为是否压包，然后1ｂｉｔ为包类别指示符，接着1ｂｉｔ为业务模块号，最后10ｂｉｔ为具体命令定义处的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.downloadUiObjectInfoBag0104 };
            }
        }

        /// <summary>
        /// 把数据序列化成字节数组
        /// </summary>
        /// <param name="bag">执行数据</param>
        /// <param name="stream">传入的流</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            MessageCommonStruct.UiObjectIdentityWithServerNO objectIdentityWithSeverNO = (MessageCommonStruct.UiObjectIdentityWithServerNO)bag.MessageData[0];
            long index = (long)bag.MessageData[1];

            ParseUtility.WriteObject(stream, objectIdentityWithSeverNO);

            ParseUtility.WriteObject(stream, index);
        }
    }

    /// <summary>
    /// Builds the update-check request: two ints, a pair count, then that many pairs of byte arrays
    /// taken from one list.
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000A0005 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4ｂｉｔ为是否压包，然后1ｂｉｔ为包类别指示符，接着1ｂｉｔ为业务模块号，最后10ｂｉｔ为具体命令定义处的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.checkDynamicUiObjectUpdateRequest};
            }
        }

        /// <summary>
        /// 把数据序列化成字节数组
        /// </summary>
        /// <param name="bag">执行数据</param>
        /// <param name="stream">传入的流</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            ParseUtility.WriteObject(stream, (int)bag.MessageData[0]);

            ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);

            // The count comes from MessageData[2] and is written as is. It alone decides how many
            // list entries the loop reads, whatever the list's real size.
            int uiObjectChangedInfoCount = (int)bag.MessageData[2];
            ParseUtility.WriteObject(stream, (int)bag.MessageData[2]);
            // Pair i uses list entries 2i and 2i+1, so the List<byte[]> at MessageData[3] needs at
            // least 2*count entries. With a count of 2, entries 0, 1, 2 and 3 are written in that
            // order. With a count of 0 or less the loop does not run, and MessageData[3] is never
            // cast or read. The key-then-data pairing has the same shape as the list
            // MessageBagSerializer0x000B0006.ParseBody builds.
            for (int i = 0; i < uiObjectChangedInfoCount; ++i)
            {
                ParseUtility.WriteObject(stream, ((List<byte[]>)bag.MessageData[3])[i * 2]);
                ParseUtility.WriteObject(stream, ((List<byte[]>)bag.MessageData[3])[i * 2 + 1]);
            }
        }

        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            return null;
        }
    }

    /// <summary>
    /// Writes the shared five-field prefix and nothing more: object identity, map identity, operate
    /// mode, client machine type and long index.
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000A0202 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.downloadMapLogicObjectInfoBag0202 };
            }
        }

        /// <summary>
        /// 把数据序列化成字节数组
        /// </summary>
        /// <param name="bag">执行数据</param>
        /// <param name="stream">传入的流</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            MessageCommonStruct.UiObjectIdentityWithServerNO objectIdentityWithSeverNO = (MessageCommonStruct.UiObjectIdentityWithServerNO)bag.MessageData[0];
            MessageCommonStruct.UiObjectIdentityWithServerNO mapIdentityWithSeverNO = (MessageCommonStruct.UiObjectIdentityWithServerNO)bag.MessageData[1];
            // operateMode and clientMachineTypeEnum must be boxed ints, and index must be a boxed
            // long, or the unbox casts throw.
            int operateMode = (int)bag.MessageData[2];
            int clientMachineTypeEnum = (int)bag.MessageData[3];
            long index = (long)bag.MessageData[4];

            // The write order follows the unbox order above: object identity, map identity, mode,
            // machine type, index.
            ParseUtility.WriteObject(stream, objectIdentityWithSeverNO);

            ParseUtility.WriteObject(stream, mapIdentityWithSeverNO);

            ParseUtility.WriteObject(stream, operateMode);

            ParseUtility.WriteObject(stream, clientMachineTypeEnum);

            ParseUtility.WriteObject(stream, index);

        }
    }

    /// <summary>
    /// 请求GIS图元草图yal文本内容  包指示为请求包     业务模块号为地图值一级模块
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000A0103 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4ｂｉｔ为是否压包，然后1ｂｉｔ为包类别指示符，接着1ｂｉｔ为业务模块号，最后10ｂｉｔ为具体命令定义处的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.downloadElementSketchymap0103 };
            }
        }


        /// <summary>
        /// 把数据序列化成字节数组
        /// </summary>
        /// <param name="bag">执行数据</param>
        /// <param name="stream">传入的流</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // The as cast yields null instead of throwing when index 0 holds something other than
            // a string. That null is then passed on to WriteObject.
            string md5 = bag.MessageData[0] as string;

            ParseUtility.WriteObject(stream, md5);
        }
    }

    /// <summary>
    /// Writes the same five-field prefix as 0x000A0202, followed by an optional parameter block.
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000A0201 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4位指示是否压包,第二位指示包是否是出错反馈包,后两位为ID业务模块号，后四位为具体的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.downloadMapGISObjectInfoBag0201 };
            }
        }


        /// <summary>
        /// 把数据序列化成字节数组
        /// </summary>
        /// <param name="bag">执行数据</param>
        /// <param name="stream">传入的流</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            MessageCommonStruct.UiObjectIdentityWithServerNO objectIdentityWithSeverNO = (MessageCommonStruct.UiObjectIdentityWithServerNO)bag.MessageData[0];
            MessageCommonStruct.UiObjectIdentityWithServerNO mapIdentityWithSeverNO = (MessageCommonStruct.UiObjectIdentityWithServerNO)bag.MessageData[1];
            int operateMode = (int)bag.MessageData[2];
            int clientMachineTypeEnum = (int)bag.MessageData[3];
            long index = (long)bag.MessageData[4];
            // paramData is read with as, so a null (or any non-array object) at index 5 means "no
            // block" rather than causing an exception.
            byte[] paramData = bag.MessageData[5] as byte[];

            ParseUtility.WriteObject(stream, objectIdentityWithSeverNO);

            ParseUtility.WriteObject(stream, mapIdentityWithSeverNO);

            ParseUtility.WriteObject(stream, operateMode);

            ParseUtility.WriteObject(stream, clientMachineTypeEnum);

            ParseUtility.WriteObject(stream, index);

            // A null paramData writes nothing at all, not even a zero length, so the body ends
            // right after the index. A 3-byte array writes the Length value 3 followed by the
            // array.
            if (paramData != null)
            {
                ParseUtility.WriteObject(stream, paramData.Length);
                ParseUtility.WriteObject(stream, paramData);
            }

        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000A0102 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4ｂｉｔ为是否压包，然后1ｂｉｔ为包类别指示符，接着1ｂｉｔ为业务模块号，最后10ｂｉｔ为具体命令定义处的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.downloadUIObjectbag0102 };
            }
        }

        /// <summary>
        /// 把数据序列化成字节数组
        /// </summary>
        /// <param name="bag">执行数据</param>
        /// <param name="stream">传入的流</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // The layout is identical to 0x000A0202; only the reported command,
            // downloadUIObjectbag0102, differs.
            MessageCommonStruct.UiObjectIdentityWithServerNO objectIdentityWithSeverNO = (MessageCommonStruct.UiObjectIdentityWithServerNO)bag.MessageData[0];
            MessageCommonStruct.UiObjectIdentityWithServerNO mapIdentityWithSeverNO = (MessageCommonStruct.UiObjectIdentityWithServerNO)bag.MessageData[1];
            int operateMode = (int)bag.MessageData[2];
            int clientMachineTypeEnum = (int)bag.MessageData[3];
            long index = (long)bag.MessageData[4];


            ParseUtility.WriteObject(stream, objectIdentityWithSeverNO);

            ParseUtility.WriteObject(stream, mapIdentityWithSeverNO);

            ParseUtility.WriteObject(stream, operateMode);

            ParseUtility.WriteObject(stream, clientMachineTypeEnum);

            ParseUtility.WriteObject(stream, index);

        }
    }

    /// <summary>
    /// 请求下载地图GIS对象信息包
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000A0101 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4ｂｉｔ为是否压包，然后1ｂｉｔ为包类别指示符，接着1ｂｉｔ为业务模块号，最后10ｂｉｔ为具体命令定义处的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.downloadMapGISObjectInfoBag0101 };
            }
        }


        /// <summary>
        /// 把数据序列化成字节数组
        /// </summary>
        /// <param name="bag">执行数据</param>
        /// <param name="stream">传入的流</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            MessageCommonStruct.UiObjectIdentityWithServerNO objectIdentityWithSeverNO = (MessageCommonStruct.UiObjectIdentityWithServerNO)bag.MessageData[0];
            MessageCommonStruct.UiObjectIdentityWithServerNO mapIdentityWithSeverNO = (MessageCommonStruct.UiObjectIdentityWithServerNO)bag.MessageData[1];
            int operateMode = (int)bag.MessageData[2];
            int clientMachineTypeEnum = (int)bag.MessageData[3];
            long index = (long)bag.MessageData[4];
            // Indexes 5 to 7 are read with as: two byte arrays and an md5 string. Each becomes
            // null if its slot holds another type, rather than throwing.
            byte[] paramData = bag.MessageData[5] as byte[];
            string md5 = bag.MessageData[6] as string;
            byte[] sp_parMadeData = bag.MessageData[7] as byte[];

            ParseUtility.WriteObject(stream, objectIdentityWithSeverNO);

            ParseUtility.WriteObject(stream, mapIdentityWithSeverNO);

            ParseUtility.WriteObject(stream, operateMode);

            ParseUtility.WriteObject(stream, clientMachineTypeEnum);

            ParseUtility.WriteObject(stream, index);

            // After the prefix, the layout is: the paramData block (its length then its bytes, or
            // nothing if null), then md5, then the sp_parMadeData block under the same rule. So
            // when paramData is null, md5 follows the index directly.
            if (paramData != null)
            {
                ParseUtility.WriteObject(stream, paramData.Length);
                ParseUtility.WriteObject(stream, paramData);
            }

            // md5 is written unconditionally, between the two optional blocks.
            ParseUtility.WriteObject(stream, md5);

            if (sp_parMadeData != null)
            {
                ParseUtility.WriteObject(stream, sp_parMadeData.Length);
                ParseUtility.WriteObject(stream, sp_parMadeData);
            }

        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000A0200 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4ｂｉｔ为是否压包，然后1ｂｉｔ为包类别指示符，接着1ｂｉｔ为业务模块号，最后10ｂｉｔ为具体命令定义处的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.downloadMapObjectInfoBag0200 };
            }
        }

        /// <summary>
        /// 把数据序列化成字节数组
        /// </summary>
        /// <param name="bag">执行数据</param>
        /// <param name="stream">传入的流</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            MessageCommonStruct.UiObjectIdentityWithServerNO objectIdentityWithSeverNO = (MessageCommonStruct.UiObjectIdentityWithServerNO)bag.MessageData[0];
            // Index 1 must be a boxed bool; it is written after the identity.
            bool flag = (bool)bag.MessageData[1];

            ParseUtility.WriteObject(stream, objectIdentityWithSeverNO);

            ParseUtility.WriteObject(stream, flag);
        }
    }

    /// <summary>
    /// 协议序列化器
    /// </summary>
    [MessageSerializerAttribute]
    public class MessageBagSerializer0x000A0100 : Serializer
    {
        /// <summary>
        /// 对应的命令编号，首先4ｂｉｔ为是否压包，然后1ｂｉｔ为包类别指示符，接着1ｂｉｔ为业务模块号，最后10ｂｉｔ为具体命令定义处的序号
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { (int)CommandID.downloadUiObjectInfoBag0100 };
            }
        }

        /// <summary>
        /// 把数据序列化成字节数组
        /// </summary>
        /// <param name="bag">执行数据</param>
        /// <param name="stream">传入的流</param>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Only the identity from index 0 is written; any further MessageData entries are
            // ignored.
            MessageCommonStruct.UiObjectIdentityWithServerNO objectIdentityWithSeverNO = (MessageCommonStruct.UiObjectIdentityWithServerNO)bag.MessageData[0];

            ParseUtility.WriteObject(stream, objectIdentityWithSeverNO);
        }
    }
}
