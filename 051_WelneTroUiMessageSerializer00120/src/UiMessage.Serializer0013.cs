/*
 * Converts between body bytes and UiMessageBag items for a set of 0x0013xxxx media-file commands,
 * following the same pattern as the 0x0012 serializers: a ref index walks the body through
 * ParseUtility readers, and MessageData positions carry the decoded values. The fullest one
 * carries an object identity followed by a counted list of per-object operation results, each made
 * of an identity, a server ID and a result code. Another carries an identity plus a string. The
 * rest carry no body at all, so only the head describes the message. Where a success gate is
 * present, a failing error code means no items are read and no bytes are written.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

using WelneTro.UiMessage;

using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessageWorkStationStruct;


namespace WelneTro.UiMessageSerializer0012_0013
{
    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 
    /// 辅助 ：  SUiClient0012_Service0013.RequestSendingFileFromClient
    /// 服务端告诉客户端，上传包，已经处理完毕
    /// 
    /// ---------------------
    /// 
    /// 任务要求：
    /// 服务端通知 已经把文件包确认处理完毕，可以根据需要调用终端 ，调用数据库同步接口
    /// SUiSyncBase_MediaFile0012_0013.NotifyMediaFileDownloadComplete
    /// </summary>
    public class MessageBagSerializer0x00130009 : Serializer
    {
        #region 方法が

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // The bag is built from the head first, so a failed reply still returns the head with
            // no items.
            UiMessageBag msgBag = new UiMessageBag(head);
            // The identity and the result list are read only on success.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                int index = 0;
                // The results are collected in wire order and become item 1.
                List<OperatingResultsStruct> operationResult = new List<OperatingResultsStruct>();

                UiObjectIdentity objectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref index);


                // This is the number of result records that follow the identity. Each record is an
                // identity, a server ID and a result code, read in that order.
                int Length = ParseUtility.ReadInt32(bodyBytes, ref index);
                for (int i = 0; i < Length; i++)
                {
                    OperatingResultsStruct temOperationResult = new OperatingResultsStruct();
                    temOperationResult.ObjectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref index);
                    temOperationResult.nServerID = ParseUtility.ReadInt32(bodyBytes, ref index);
                    // The result code arrives as an Int32 and is cast to ResponseError. The C#
                    // enum cast does not check the range, so values outside the defined members
                    // pass through unchanged.
                    temOperationResult.OperationResult=(ResponseError)ParseUtility.ReadInt32(bodyBytes, ref index);

                    operationResult.Add(temOperationResult);
                }

                // Item 0 is the identity and item 1 is the List<OperatingResultsStruct>, which are
                // the positions ToBytes reads.
                msgBag.MessageData.Add(objectIdentity);
                msgBag.MessageData.Add(operationResult);
                
            }
           
            return msgBag;
        }

        /// <summary>
        /// 将数据包写会字节
        /// </summary>
        /// <param name="bag"></param>
        /// <returns></returns>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // For a failing error code nothing is written, matching the success gate in ParseBody.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                UiObjectIdentity objectIdentity = (UiObjectIdentity)bag.MessageData[0];
                int Length = 0;

                // The as-cast gives null when item 1 is not a List<OperatingResultsStruct>, and
                // Length then stays 0.
                List<OperatingResultsStruct> operationResult = bag.MessageData[1] as List<OperatingResultsStruct>;

                if (operationResult != null)
                {
                    Length = operationResult.Count;
                }
                
                // The identity and the count are always written on success, even when there are no
                // records.
                ParseUtility.WriteObject(stream, objectIdentity);
                ParseUtility.WriteObject(stream, Length);

                // For example, two results write the identity, then 2, then identity, server ID
                // and code for the first result and the same three fields for the second. With
                // Length 0, only the identity and 0 are written.
                if (Length > 0)
                {
                    foreach (OperatingResultsStruct var in operationResult)
                    {
                        ParseUtility.WriteObject(stream, var.ObjectIdentity);
                        ParseUtility.WriteObject(stream, var.nServerID);
                        // The enum is written as its int value, which is the inverse of the cast
                        // in ParseBody.
                        ParseUtility.WriteObject(stream, (int)var.OperationResult);
                    }
                }
                
            }
        }

        #endregion

        #region 字段属性

        /// <summary>
        /// 指示这个序列化器是可以用来序列化哪些命令
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00130009, };
            }
        }

        #endregion
    }

    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 

    /// 
    /// 意义就是： 当说我原来引用的那个路径文件正常，但是因为手机线程中断，现在又正常，那么我就把相关的文件缓存区，上位机引用＝，都变更
    /// 
    /// 1 此函数主要用来通知多媒体软件变换设备引用的文件路径
    /// 
    /// SUiClient0016.NotifyOfflineFileGen
    /// 
    /// 最坏情况
    /// 
    /// 险肯定出现文件无法获取的情况
    /// 1 因为我不能保证，我接受到硬件同步的文件时，文件服务器已经没在线了
    /// 
    /// 2 东西存到了DB
    /// 以后判断线程的线程可以在线那么，播放端，可以以新的链接，从硬件网关播放
    /// 
    /// 
    /// 
    /// filea -- >  B
    /// 
    /// SUiSyncBase_MediaFile0012_0013.NotifyOfflineFileGen
    /// </summary>
    public class MessageBagSerializer0x00130008 : Serializer
    {
        #region 方法が

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // The bag carries only the head; no body bytes are read, whatever the error code is.
            UiMessageBag msgBag = new UiMessageBag(head);
             

            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
               
            }

            return msgBag;
        }

        /// <summary>
        /// 将数据包写会字节
        /// </summary>
        /// <param name="bag"></param>
        /// <returns></returns>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // No bytes are written for this command, so its body is always empty.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
               
            }
        }

        #endregion

        #region 字段属性

        /// <summary>
        /// 指示这个序列化器是可以用来序列化哪些命令
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00130008, };
            }
        }

        #endregion

    }

    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 
    /// 辅助客户端命令    SUiClient0012_Service0013.ClientGetMediaFromOtherClient
    /// 服务端回包消息类型
    /// </summary>
    public class MessageBagSerializer0x00130007 : Serializer
    {
        #region 方法が

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // The bag carries only the head; the body bytes are never read.
            UiMessageBag msgBag = new UiMessageBag(head);

            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
            }
          

            return msgBag;
        }

        /// <summary>
        /// 将数据包写会字节
        /// </summary>
        /// <param name="bag"></param>
        /// <returns></returns>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // This writes nothing, so the message travels as a head with an empty body.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                
            }
        }

        #endregion

        #region 字段属性

        /// <summary>
        /// 指示这个序列化器是可以用来序列化哪些命令
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00130007, };
            }
        }

        #endregion

    }

    /// <summary>
    /// 无消息体的消息包转换
    /// </summary>
    public class MessageBagSerializer0x00130030 : Serializer
    {
        #region 方法

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // Only the head is carried; bodyBytes is not read.
            UiMessageBag msgBag = new UiMessageBag(head);
            ResultCodeEnumJudgeHelper.IsSucceeded(msgBag.Head.ErrorCode);

            return msgBag;
        }

        /// <summary>
        /// 将数据包写会字节
        /// </summary>
        /// <param name="bag"></param>
        /// <returns></returns>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode);
        }

        #endregion

        #region 字段属性

        /// <summary>
        /// 指示这个序列化器是可以用来序列化哪些命令
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00130030, };
            }
        }

        #endregion

    }

    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 
    /// </summary>
    public class MessageBagSerializer0x00130050 : Serializer
    {
        #region 方法が

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // The body is an identity followed by a string, read whatever the error code is.
            UiMessageBag msgBag = new UiMessageBag(head);

            int index = 0;

            UiObjectIdentity objectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref index);

            msgBag.MessageData.Add(objectIdentity);
            // The string read starts where the identity read left the index, and the string
            // becomes item 1.
            msgBag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref index));

            return msgBag;
        }

        #endregion

        #region 字段属性

        /// <summary>
        /// 指示这个序列化器是可以用来序列化哪些命令
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                // A new one-element array is created on each get.
                return new int[] { 0x00130050, };
            }
        }

        #endregion

    }

    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 
    /// </summary>
    public class MessageBagSerializer0x00130051 : Serializer
    {
        #region 方法が

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // Only the head is carried; bodyBytes is not read.
            UiMessageBag msgBag = new UiMessageBag(head);
            ResultCodeEnumJudgeHelper.IsSucceeded( head.ErrorCode);
           

            return msgBag;
        }

        /// <summary>
        /// 将数据包写会字节
        /// </summary>
        /// <param name="bag"></param>
        /// <returns></returns>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode);
            
        }

        #endregion

        #region 字段属性

        /// <summary>
        /// 指示这个序列化器是可以用来序列化哪些命令
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00130051, };
            }
        }

        #endregion
    }

    /// <summary>
    /// 无消息体的消息包转换
    /// </summary>
    public class MessageBagSerializer0x00130052 : Serializer
    {
        #region 方法

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // Only the head is carried; bodyBytes is not read.
            UiMessageBag msgBag = new UiMessageBag(head);
            ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode);

            return msgBag;
        }

        /// <summary>
        /// 将数据包写会字节
        /// </summary>
        /// <param name="bag"></param>
        /// <returns></returns>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Nothing is written to the stream, so this message's body is always empty.
            ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode);
        }

        #endregion

        #region 字段属性

        /// <summary>
        /// 指示这个序列化器是可以用来序列化哪些命令
        /// </summary>
        public override int[] SerializeCommandIDs
        {
            get
            {
                return new int[] { 0x00130052, };
            }
        }

        #endregion
    }
}
