/*
 * Converts between raw message-body bytes and UiMessageBag item lists for a set of 0x0012xxxx
 * media-file commands, with one Serializer subclass per command ID. Each ParseBody keeps a single
 * index and passes it by ref to the ParseUtility readers, so every read starts where the previous
 * one stopped, and the values are appended to MessageData in the order they were read. ToBytes
 * goes the other way: it takes bag items by position, casts them, and writes them to the stream
 * through ParseUtility.WriteObject. Several classes read or write a body only when the head's
 * error code counts as success, and otherwise leave MessageData empty and write nothing. The item
 * positions in MessageData are the contract shared by both directions and by the code that builds
 * or reads the bags.
 */
using System;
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
    /// 服务器推送媒体传输状态消息的解析
    /// 
    /// SUiClient0012_Service0013
    ///    SUiSyncBase_MediaFile0012_0013.OnMessage
    /// 
    /// 进度变化推送
    /// 传输状态变化推送
    /// 
    /// ------------------------------------------
    /// 
    /// 请求客户端发送文件，并且确保下位机是触发版的下位机
    /// CUiControllerCollectionService.UpdateSyncDevicePool
    ///    5.1.2
    ///    同步消息协议.doc
    ///    SUiSyncBase_MediaFile0012_0013.RequestSendingFileFromClient
    /// 
    /// 按照将自己设备下的文件传输到服务器
    /// 
    /// 
    /// 实现方案
    /// SUiSyncBase_MediaFile0012_0013.OnMessage 处理 UiSyncMessageDefine.Command_MediaFileTransferProgressChangeToClient
    ///   UiSyncMessageDefine.Command_MediaFileTransferProgressChangeToClient
    /// </summary>
    public class MessageBagSerializer0x0012000F : Serializer
    {
        #region 方法

      

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // The bag is always built from the head. A failed reply therefore still produces a bag
            // whose error code the caller can inspect, even though it has no data items.
            UiMessageBag msgBag = new UiMessageBag(head);
            // A single cursor is shared by every ParseUtility read below, and each read moves it
            // past the bytes it consumed. The reads must stay in exactly this order or every later
            // field is decoded from the wrong offset.
            int index = 0;

            // Only a successful reply carries a body. On failure nothing is read and MessageData
            // stays empty, so consumers must check the head before they index items 0 and 1.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                // The outer object identity comes first and becomes item 0. The record's own
                // FileObjectIdentity is a separate value read later in the body.
                UiObjectIdentity objectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref index);

                // Object-initializer assignments run in textual order, so the property order here
                // is the wire order: action type, MD5 string, file identity, 64-bit size,
                // progress, source-or-destination string, speed, time remaining, transfer state
                // and finish time.
                MediaFileObjectDownloadUploadRecord downloadRecodr = new MediaFileObjectDownloadUploadRecord
                {
                    ActionType = ParseUtility.ReadInt32(bodyBytes, ref index),
                    FileMD5 = ParseUtility.ReadString(bodyBytes, ref index),
                    FileObjectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref index),
                    FileObjectSize = ParseUtility.ReadInt64(bodyBytes, ref index),
                    Progress = ParseUtility.ReadInt32(bodyBytes, ref index),
                    SourceOrDest = ParseUtility.ReadString(bodyBytes, ref index),
                    Speed = ParseUtility.ReadInt32(bodyBytes, ref index),
                    TimeRemain = ParseUtility.ReadInt32(bodyBytes, ref index),
                    TransferState = (MediaFileTransferState)ParseUtility.ReadInt32(bodyBytes, ref index),
                    FinishDateTime = ParseUtility.ReadDateTime(bodyBytes, ref index),
                };

                // CacheFileName is an optional trailing field. It is read only while bytes remain
                // after the finish time, so a body that ends there still parses and leaves the
                // property unset.
                if (index < bodyBytes.Length)
                {
                    downloadRecodr.CacheFileName = ParseUtility.ReadString(bodyBytes, ref index);
                }

                // Item 0 is the outer identity and item 1 is the record, and ToBytes indexes them
                // in the same way.
                msgBag.MessageData.Add(objectIdentity);
                msgBag.MessageData.Add(downloadRecodr);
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
            // This is a direct cast, so item 0 must be a UiObjectIdentity or the cast throws
            // InvalidCastException.
            UiObjectIdentity objectIdentity = (UiObjectIdentity)bag.MessageData[0];

            MediaFileObjectDownloadUploadRecord downloadRecodr = bag.MessageData[1] as MediaFileObjectDownloadUploadRecord;

            // The fields are written in the order ParseBody reads them. CacheFileName is always
            // written last, and the reader accepts it because it reads that field only while bytes
            // remain.
            ParseUtility.WriteObject(stream, objectIdentity);
            ParseUtility.WriteObject(stream, downloadRecodr.ActionType);
            ParseUtility.WriteObject(stream, downloadRecodr.FileMD5);
            ParseUtility.WriteObject(stream, downloadRecodr.FileObjectIdentity);
            ParseUtility.WriteObject(stream, downloadRecodr.FileObjectSize);
            ParseUtility.WriteObject(stream, downloadRecodr.Progress);
            ParseUtility.WriteObject(stream, downloadRecodr.SourceOrDest);
            ParseUtility.WriteObject(stream, downloadRecodr.Speed);
            ParseUtility.WriteObject(stream, downloadRecodr.TimeRemain);
            // The transfer state is written as its Int32 value, matching the cast from Int32 that
            // ParseBody applies when reading.
            ParseUtility.WriteObject(stream, (Int32)downloadRecodr.TransferState);
            ParseUtility.WriteObject(stream, downloadRecodr.FinishDateTime);
            ParseUtility.WriteObject(stream, downloadRecodr.CacheFileName);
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
                // A new one-element array is created on every get, so a caller that changes the
                // returned array does not affect later reads.
                return new int[] { 0x0012000F, };
            }
        }

        #endregion

    }

    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 m_oSUiClient0001.SendMessage( (Int32)UiSyncMessageDefine.Command_MediaFileDownloadCompleteFromClient, UiSyncMessageDefine.ClientSyncServiceID, parameters.Value );
    /// 
    /// SUiClient0012_Service0013.RequestSendingFileFromClient 客户端发送下载包到文件服务器
    /// SUiSyncBase_MediaFile0012_0013.NotifyMediaFileDownloadComplete 通知文件服务器，文件包已经下载结束
    /// 
    /// ---------------------------------------------------------------------
    /// 
    /// 任务要求：  
    /// 通知服务器，我已经把本地的文件包更新完毕，可以被检查了
    /// CUiControllerCollectionService.UpdateSyncDevicePool
    ///    5.1.2
    ///    同步消息协议.doc
    ///    SUiSyncBase_MediaFile0012_0013.RequestSendingFileFromClient
    /// 
    /// 按照将自己设备下的文件传输到服务器
    /// 
    /// 重新通告服务端，我已经收到文件包了，可以检查了
    ///  SUiSyncBase_MediaFile0012_0013.NotifyMediaFileDownloadComplete
    /// </summary>
    public class MessageBagSerializer0x00120007 : Serializer
    {
        #region 方法が

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            // The body is parsed the same way whatever the head's error code is; there is no
            // success gate here.
            UiMessageBag msgBag = new UiMessageBag(head);
            int index = 0;
            // The whole body is a single object identity, which becomes item 0.
            UiObjectIdentity objectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref index);

            msgBag.MessageData.Add(objectIdentity);

            return msgBag;
        }

        /// <summary>
        /// 将数据包写会字节
        /// </summary>
        /// <param name="bag"></param>
        /// <returns></returns>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Only item 0 is serialized; any further items in the bag are ignored.
            UiObjectIdentity objectIdentity = (UiObjectIdentity)bag.MessageData[0];

            ParseUtility.WriteObject(stream, objectIdentity);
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
                return new int[] { 0x00120007, };
            }
        }

        #endregion

    }

    /// <summary>
    /// 对象标识加一个整数值的消息包转换
    /// </summary>
    public class MessageBagSerializer0x00120008 : Serializer
    {
        #region 方法

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag msgBag = new UiMessageBag(head);
            int index = 0;
            // The identity comes first. The index it leaves behind is where ReadInt32 starts
            // reading the 32-bit value.
            UiObjectIdentity objectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref index);
            int value = ParseUtility.ReadInt32(bodyBytes, ref index);

            msgBag.MessageData.Add(objectIdentity);
            // The integer is stored as a boxed int, which ToBytes relies on when it unboxes item
            // 1.
            msgBag.MessageData.Add(value);

            return msgBag;
        }

        /// <summary>
        /// 将数据包写会字节
        /// </summary>
        /// <param name="bag"></param>
        /// <returns></returns>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            UiObjectIdentity objectIdentity = (UiObjectIdentity)bag.MessageData[0];
            // Unboxing requires item 1 to be a boxed int exactly. A boxed long or short throws
            // InvalidCastException, even if its value would fit in an int.
            int value = (int)bag.MessageData[1];

            // The identity is written before the integer, matching the read order in ParseBody.
            ParseUtility.WriteObject(stream, objectIdentity);
            ParseUtility.WriteObject(stream, value);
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
                return new int[] { 0x00120008, };
            }
        }

        #endregion

    }


    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 
    /// 
    /// 通知服务端，从另一个终端上获得一个媒体文件，获取操作或者失败，或者成功
    /// SUiSyncToClient0012_0013_0014_0016.ClientGetMediaFromOtherClient
    ///      ok_ret = base_mediafile.NotifyGetMediaFileFromOtherServer(transmediafileFromAnyclient, out cacheName, out dbType, out transferState, out  downloadRate, out errorReason);
    /// SUiSyncBase_MediaFile0012_0013.NotifyGetMediaFileFromOtherServer
    /// 
    /// ----------------------------------------
    /// 
    /// 任务要求：  
    /// 客户端可以与客户端之间互相下载文件
    /// SUiSyncBase_MediaFileTranfer0017.RequestDownloadMediaFileFromClient
    /// （关键是构造,ClientSyncToServerCore0020.TransferFileFromClientToClientAsync）这个异步是一个命令，它使用同步口去完成这个工作
    /// 
    /// 客户端发起文件网络传输的功能，到底需要哪些步骤？
    /// 1. 需要获取，需要下载的媒体文件列表
    /// 2. 获取哪些客户端拥有这些媒体文件
    /// 3. 从第2步骤的客户端，一个一个去取得，文件的下载
    /// 4. 使用UiMessageSync到指定关联的客户端，进行文件下载
    /// 5. 在下载
    /// 
    /// 1. 需要获取，需要下载的媒体文件列表
    /// SUiSyncBase_MediaFileTranfer0017.RequestDownloadMediaFileFromClient
    /// 
    /// 2. 获取哪些客户端拥有这些媒体文件
    /// SUiSyncBase_MediaFileTranfer0017.RequestDownloadMediaFileFromClient
    /// 
    /// 3. 从第2步骤的客户端，一个一个去取得，文件的下载
    /// 4. 使用UiMessageSync到指定关联的客户端，进行文件下载
    /// 5. 在下载
    /// 有问题转到 负责客户端到客户端网络传输的 ClientSyncToClientService_ClientSyncToServerCore0020.CS.TransferFileFromClientToClientAsync
    /// </summary>
    public class MessageBagSerializer0x00120006 : Serializer
    {
        #region 方法

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag msgBag = new UiMessageBag(head);
            int index = 0;
            // The body is a single object identity, read whatever the error code is, and stored as
            // item 0.
            UiObjectIdentity objectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref index);


            msgBag.MessageData.Add(objectIdentity);

            return msgBag;
        }

        /// <summary>
        /// 将数据包写会字节
        /// </summary>
        /// <param name="bag"></param>
        /// <returns></returns>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Item 0 must be a UiObjectIdentity for this cast to succeed.
            UiObjectIdentity objectIdentity = (UiObjectIdentity)bag.MessageData[0];
             
            ParseUtility.WriteObject(stream, objectIdentity);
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
                return new int[] { 0x00120006, };
            }
        }

        #endregion

    }
    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 
    /// 
    /// 获取指定 文件或者文件分组
    /// SUiSyncBase_MediaFile0012_0013.GetMediaFilesInfo
    /// 
    /// 获取文件或者文件组密码
    /// 
    /// 
    /// 获取文件或者文件组的内容
    /// </summary>
    public class MessageBagSerializer0x00120005 : Serializer
    {
        #region 方法が

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag msgBag = new UiMessageBag(head);

            // Only a successful reply carries the string. Otherwise the bag is returned with just
            // the head and no items.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(msgBag.Head.ErrorCode))
            {
                int index = 0;
                
                 
                // The single string read from the start of the body becomes item 0.
                msgBag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref index));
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
            // This mirrors ParseBody: for a failing error code nothing is written, which gives an
            // empty body.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                UiMessageBag msgBag = bag;
     
                // Item 0 must be a string or null for this cast to succeed.
                string lastActiveControllerObjectPath = (string)msgBag.MessageData[0];

          

                ParseUtility.WriteObject(stream, lastActiveControllerObjectPath);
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
                return new int[] { 0x00120005, };
            }
        }

        #endregion

    }
    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 
    /// </summary>
    public class MessageBagSerializer0x00120004 : Serializer
    {
        #region 方法が

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag msgBag = new UiMessageBag(head);

            if (ResultCodeEnumJudgeHelper.IsSucceeded(msgBag.Head.ErrorCode))
            {
                // The index is local to the success branch because a failed reply reads nothing.
                int index = 0;

                // The string comes first and becomes item 0. The rest of the body is then taken
                // whole as raw bytes.
                msgBag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref index));
                // The byte count is whatever remains after the string, so ParseBody reads no
                // length field for it. For example, in a 20-byte body where the string read leaves
                // the index at 8, the last 12 bytes become item 1.
                msgBag.MessageData.Add(ParseUtility.ReadByteArray(bodyBytes, ref index, bodyBytes.Length - index ));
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
            // For a failing error code neither value is written.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                UiMessageBag msgBag = bag;

                string lastActiveControllerObjectPath = (string)msgBag.MessageData[0];
                // Item 1 must be a byte[]. It is written after the string so that ParseBody can
                // take it as the tail of the body.
                byte[] lastActiveControllerObjectPassword = (byte[])msgBag.MessageData[1];

                ParseUtility.WriteObject(stream, lastActiveControllerObjectPath);
                ParseUtility.WriteObject(stream, lastActiveControllerObjectPassword);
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
                return new int[] { 0x00120004, };
            }
        }

        #endregion

    }


    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 
    /// </summary>
    public class MessageBagSerializer0x00120003 : Serializer
    {
        #region 方法が

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag msgBag = new UiMessageBag(head);

            int index = 0;

            // The class ID is read first and the Boolean flag second; they become items 0 and 1,
            // read whatever the error code is.
            msgBag.MessageData.Add(ParseUtility.ReadUiClassID(bodyBytes, ref index));
            msgBag.MessageData.Add(ParseUtility.ReadBoolean(bodyBytes, ref index));

            return msgBag;
        }

        /// <summary>
        /// 将数据包写会字节
        /// </summary>
        /// <param name="bag"></param>
        /// <returns></returns>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            UiMessageBag msgBag = bag;

            // Item 0 is unboxed as int, so the value stored there must be a boxed int.
            int classID = (int)msgBag.MessageData[0];
            bool active = (bool)msgBag.MessageData[1];

            // The class ID is written before the flag, matching the read order in ParseBody.
            ParseUtility.WriteObject(stream, classID);
            ParseUtility.WriteObject(stream, active);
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
                return new int[] { 0x00120003, };
            }
        }

        #endregion

    }

    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 
    /// </summary>
    public class MessageBagSerializer0x00120002 : Serializer
    {
        #region 方法が

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag msgBag = new UiMessageBag(head);

            int index = 0;

            // The body holds an identity followed by three strings, each starting where the
            // previous read ended. They become items 0 through 3.
            msgBag.MessageData.Add(ParseUtility.ReadUiObjectIdentity(bodyBytes, ref index));
            msgBag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref index));
            msgBag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref index));
            msgBag.MessageData.Add(ParseUtility.ReadString(bodyBytes, ref index));
            

            return msgBag;
        }

        /// <summary>
        /// 将数据包写会字节
        /// </summary>
        /// <param name="bag"></param>
        /// <returns></returns>
        public override void ToBytes(UiMessageBag bag, Stream stream)
        {
            // Each item is cast to the type written for its slot, and the writes go out in index
            // order 0 to 4. The bag must therefore hold five items of exactly these types.
            ParseUtility.WriteObject(stream, (UiObjectIdentity) bag.MessageData[0]);
            ParseUtility.WriteObject(stream, (int)bag.MessageData[1]);
            ParseUtility.WriteObject(stream, (string) bag.MessageData[2]);
            ParseUtility.WriteObject(stream, (string)bag.MessageData[3]);
            ParseUtility.WriteObject(stream, (string)bag.MessageData[4]);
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
                return new int[] { 0x00120002, };
            }
        }

        #endregion

    }

    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 

    /// 
    ///   SUiSyncBase_MediaFile0012_0013.NotifyOfflineFileGen
    /// 
    ///  意义就是： 当说我原来引用的那个路径文件正常，但是因为手机线程中断，现在又正常，那么我就把相关的文件缓存区，上位机引用＝，都变更
    /// 
    /// 
    /// 必须强调的是：
    /// 1 当多媒体软件在检查一个媒体文件是否在线，如果文件本身的媒体是不存在，发回Not Found，如果不存在，则请求同步服务器 推送文件，
    /// 2 然后将文件推送到本地，
    /// 设备一直发送文件到 16者的端口
    /// 然后交还给对应的进程，播放（注，假设有串口线，那么可以讲，需要的设备，直接串口输送到事件网关，然后在通过网关，通过无限输送）
    /// 否则，当做脱机媒体处理，
    /// 假设16 端服务器没有被分配文件，那么别人去请求的，无法得到文件，相当于原来总线环没有焊焊焊好，自然返回错误，文件找不到（这个应该，逻辑处理合理，按需服务）
    /// </summary>
    public class MessageBagSerializer0x00120013 : Serializer
    {
        #region 方法が

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag msgBag = new UiMessageBag(head);

            int index = 0;

            // The identity and the name list are read only on success. A failed reply leaves
            // MessageData empty.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(msgBag.Head.ErrorCode))
            {
                UiObjectIdentity objectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref index);

                // A count comes before the names, and the loop reads exactly that many strings. A
                // count of 0, or a negative count, gives an empty list because the loop body never
                // runs.
                int iFileObjectCount = ParseUtility.ReadInt32(bodyBytes, ref index);

                List<string> rt_sOfflineFileGenName   = new List<string>( );

                for (int i = 0; i < iFileObjectCount; i++)
                {
                    rt_sOfflineFileGenName.Add( ParseUtility.ReadString(bodyBytes, ref index));
                }


                msgBag.MessageData.Add(objectIdentity);
                // Item 1 is stored as a List<string>, which is the type the as-cast in ToBytes
                // expects.
                msgBag.MessageData.Add(rt_sOfflineFileGenName);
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

                // The as-cast gives null when item 1 is not a List<string>, and that case is
                // written as a count of 0 with no names.
                List<string> fileObjectsIdentity = bag.MessageData[1] as List<string>;

                int iFileObjectCount = 0;

                if (fileObjectsIdentity != null)
                {
                    iFileObjectCount = fileObjectsIdentity.Count;
                }

                // For example, a list of two names writes the identity, then 2, then both names in
                // list order, and ParseBody reads them back as the same two-element list.
                ParseUtility.WriteObject(stream, objectIdentity);
                ParseUtility.WriteObject(stream, iFileObjectCount);

                if (fileObjectsIdentity != null)
                {
                    foreach (var file in fileObjectsIdentity)
                    {
                        ParseUtility.WriteObject(stream, file);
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
                return new int[] { 0x00120013, };
            }
        }

        #endregion

    }

    /// <summary>
    /// 成功时携带一个对象标识的消息包转换
    /// </summary>
    public class MessageBagSerializer0x00120012 : Serializer
    {
        #region 方法

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag msgBag = new UiMessageBag(head);

            int index = 0;

            // On success the body is a single identity. On failure the bag carries only the head.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                UiObjectIdentity objectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref index);

                msgBag.MessageData.Add(objectIdentity);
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
            // Nothing is written for a failing error code, so item 0 is needed only when the head
            // reports success.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                UiObjectIdentity objectIdentity = (UiObjectIdentity)bag.MessageData[0];

                ParseUtility.WriteObject(stream, objectIdentity);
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
                return new int[] { 0x00120012, };
            }
        }

        #endregion

    }

    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 
    /// 检查媒体文件是否在线

    ///     *  此函数在多媒体软件为中的设备驱动请求文件时被调用
    ///     *  此函数由客户端或者服务器调用
    ///     *  如果发现媒体文件本身就是下线的，且服务器中有该文件的记录信息，则会按照媒体文件的大小，分配时间，推送该媒体文件到接近由请求端的服务器
    ///     *  重要：
    ///     *  多媒体中的设备驱动发现媒体文件是离线状态的，则调用此函数检查文件是否在线
    ///     *  同时服务服务器会试图推送该 文件所属的 文件组 内的所有文件，这种设计主要考虑媒体文件是由多个媒体文件组成在一起的场景
    /// </summary>
    public class MessageBagSerializer0x0012000E : Serializer
    {
        #region 方法が

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag msgBag = new UiMessageBag(head);

            int index = 0;

            // On success the single identity becomes item 0. A failed reply leaves MessageData
            // empty.
            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                UiObjectIdentity objectIdentity = ParseUtility.ReadUiObjectIdentity(bodyBytes, ref index);

                msgBag.MessageData.Add(objectIdentity);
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
            // This writes item 0 without consulting the error code, so the bag must hold an
            // identity whenever it is serialized.
            UiObjectIdentity objectIdentity = (UiObjectIdentity)bag.MessageData[0];
              
            ParseUtility.WriteObject(stream, objectIdentity);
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
                return new int[] { 0x0012000E, };
            }
        }

        #endregion

    }

    /// <summary>
    /// 处理 媒体文件相关的消息到消息包转换 
    /// </summary>
    public class MessageBagSerializer0x0012000D : Serializer
    {
        #region 方法が

        /// <summary>
        /// 根据数据字节尝试解析命令包
        /// </summary>
        /// <returns></returns>
        public override UiMessageBag ParseBody(MessageHead head, byte[] bodyBytes)
        {
            UiMessageBag msgBag = new UiMessageBag(head);

            if (ResultCodeEnumJudgeHelper.IsSucceeded(head.ErrorCode))
            {
                // The body starts directly with the count; no object identity comes before it.
                int index = 0;

                int iFileObjectCount = ParseUtility.ReadInt32(bodyBytes, ref index);

                List<string> rt_f = new List<string>();

                // The loop reads exactly the counted number of strings, so a count of 0 or less
                // gives an empty array.
                for (int i = 0; i < iFileObjectCount; i++)
                {
                    rt_f.Add(ParseUtility.ReadString(bodyBytes, ref index));
                }
               

                // The names are stored as a string[] rather than a list, matching the as-cast to
                // string[] in ToBytes.
                msgBag.MessageData.Add(rt_f.ToArray());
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
            if (ResultCodeEnumJudgeHelper.IsSucceeded(bag.Head.ErrorCode))
            {
                // This is null when item 0 is not a string[].
                string[] fileObjectsIdentity = bag.MessageData[0] as string[];

              

                // When there is no array, neither the count nor any names are written, so the body
                // is empty.
                if (fileObjectsIdentity != null)
                {
                    // For example, an array of "a" and "b" writes 2, then "a", then "b", which
                    // ParseBody turns back into the same two-element array.
                    ParseUtility.WriteObject(stream, fileObjectsIdentity.Length);

                    foreach (var file in fileObjectsIdentity)
                    {
                        ParseUtility.WriteObject(stream, (string)file);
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
                // A new one-element array is created on every get, so the caller may keep or
                // change the result without affecting later reads.
                return new int[] { 0x0012000D, };
            }
        }

        #endregion

    }
}
