/*
 * Keeps an in-memory index and an on-disk cache of named objects received from server groups,
 * keyed by remote machine code, server partition, class id and record id. Creating the single
 * instance subscribes to the global server manager's events, so that add, delete and update
 * responses and device-point change messages keep the index and files in step, and so that lost
 * connections, logouts and removed communications drop that machine's index. The batch fetch
 * methods walk an identity list one item at a time, starting the next request only from inside the
 * previous item's callback. SaveNameObject and DeleteNameObject map each record to a file at
 * root/machineCode/classId/id.Dat, and SaveNameObject writes only when the record's modification
 * time, sync flag or save mode calls for it. m_saveLock serialises saving with the removal of a
 * machine's whole subtree.
 */
using System;
using System.Collections.Concurrent;

using System.Collections.Generic;

using WelneTro.UiMessage;
using WelneTro.UiObject;

using System.Xml.Linq;
using System.Reflection;
using System.Linq;


using System.IO;

using WelneTro.Tree;
using WelneTro.UiMessageDeviceStruct;
using WelneTro.MessageCommonStruct;
using WelneTro.Services;


namespace SyvoRo.Data
{
    /// <summary>
    /// 程序中要有唯一个
    /// 维护本机的NameObject缓存，减少网络交互.
    /// </summary>
    public partial class UiNameObjectInfoManager
    {
		/// <summary>
		/// The single instance, created on first use by GetNameObjectInfoManager and returned by
		/// every later call.
		/// </summary>
		private static UiNameObjectInfoManager s_uiNameObjectInfoManager;

        /// <summary>
        /// Key: 服务器组机器码; Key1: ServerNO, Key2: ClassID, Key3: ID, Value: UiNameObjectDataRecord
        /// </summary>
        private Dictionary<string, Dictionary<UiServerNO, Dictionary<UiClassID, Dictionary<int, UiNameObjectDataRecord>>>> m_dicServerNameObject;

        /// <summary>
        /// Key: ClassID, Value: 即时存储的过滤配置.
        /// </summary>
        private Dictionary<UiClassID, FilterItem> m_nameObjectCacheConfigDic;

        /// <summary>
        /// 存储对象的目录
        /// </summary>
        private string m_rootPath = Path.Combine(UiServices.Path.CachePath, "NameObjectInfo");

        /// <summary>
        /// 即时存储对象的配置文件名
        /// </summary>
        private string m_nameObjectCacheConfigFileName = "NameObjectImmediateCacheConfig.xml";

        /// <summary>
        /// 缓存文件的扩展名
        /// </summary>
        private string m_fileExtension = ".Dat";

        /// <summary>
        /// 用于Get对象的Lock
        /// </summary>
        private object m_getLock;

        /// <summary>
        /// 用于保存文件的Lock, 因为可能会被窗口线程的回调调用, 所以与m_getLock区分开.
        /// </summary>
        private object m_saveLock;

        /// <summary>
        /// Private constructor
        /// </summary>
        private UiNameObjectInfoManager()
        {
            // Four-level index: machine code, then server partition, then class id, then record
            // id. It holds only bookkeeping records (modification time, save mode, sync flag); the
            // object bytes live in files under m_rootPath.
            m_dicServerNameObject = new Dictionary<string, Dictionary<UiServerNO, Dictionary<UiClassID, Dictionary<int, UiNameObjectDataRecord>>>>();
            // Filled by ReadNameObjectImmediateCacheConfig, which clears it first, so each read
            // replaces the previous contents instead of merging with them.
            m_nameObjectCacheConfigDic = new Dictionary<UiClassID, FilterItem>();

            m_getLock = new object();
            // m_saveLock is taken by SaveNameObject and by every handler that removes a machine's
            // subtree, so a save cannot build branches in a subtree that is being dropped at the
            // same moment.
            m_saveLock = new object();

            // Without a global server manager at construction, no events are hooked and the
            // leftover directory is not checked; communications can still be attached afterwards
            // through RegisterCommunicator.
            if (ServerManager.GlobalServerManager != null)
            {
                //监听已建立联系的Comm的消息包事件
                if (ServerManager.GlobalServerManager.Communications != null)
                {
                    // Communications that already exist when the instance is built are hooked
                    // here; ones created later arrive through the CommunicationCreated handler.
                    foreach (UiServerTcpCommunication comm in ServerManager.GlobalServerManager.Communications)
                    {
                        // A plain += with no prior -=; RegisterCommunicator removes the handler
                        // before adding it, so calling it for a communication hooked here still
                        // leaves only one subscription.
                        comm.MessageBagReceived += new EventHandler<MessageBagEventArgs>(Communication_MessageBagReceived);
                    }
                }

                //监听之后新建联系的Comm的消息包事件
                ServerManager.GlobalServerManager.CommunicationCreated += new EventHandler<CommunicationEventArgs>(GlobalServerManager_CommunicationCreated);

                //监听之后移除的Comm的消息包事件
                ServerManager.GlobalServerManager.CommunicationRemoved += new EventHandler<CommunicationEventArgs>(GlobalServerManager_CommunicationRemoved);

                //监听注销操作.
                ServerManager.GlobalServerManager.LogOutCompleted += new EventHandler<LoginOutEventArgs>(GlobalServerManager_LogOutCompleted);

                //监听丢失连接的操作
                ServerManager.GlobalServerManager.LostConnection += new EventHandler<CommunicationEventArgs>(GlobalServerManager_LostConnection);


                // 删除上次遗留的NameObject目录
                DeleteHistoryData();
            }
        }


        /// <summary>
        /// 删除可能遗留的NameObject目录
        /// </summary>
        private void DeleteHistoryData()
        {
            // 存在NameObject目录,并且其创建日期早于20130423, 将其删除.
            if (Directory.Exists(m_rootPath))
            {
                // Only a cache directory whose creation time is before a fixed cutoff is removed;
                // newer directories are kept, so cached files survive between runs.
                DirectoryInfo dirInfo = new DirectoryInfo(m_rootPath);
                // Any failure, such as a locked file or a missing permission, is swallowed, so
                // this check can never make construction throw.
                try
                {
                    if (dirInfo.CreationTime < new DateTime(2013, 4, 23))
                    {
                        // The recursive flag deletes all class subdirectories and their .Dat files
                        // along with the root.
                        dirInfo.Delete(true);
                    }
                }
                catch(Exception)
                {
                }
            }
        }


        #region 事件监控

        /// <summary>
        /// Same cleanup as logout and communication removal: the whole subtree for this machine
        /// code is dropped. Files on disk stay; only the in-memory records go.
        /// </summary>
        void GlobalServerManager_LostConnection(object sender, CommunicationEventArgs e)
        {
            UiServerTcpCommunication communicator = e.Communication;
            // A null communication or an empty machine code cannot be an index key, so the handler
            // returns without change.
            if (communicator != null && !string.IsNullOrEmpty(communicator.RemoteStringMachineCode))
            {
                // 后台线程即将清除与服务器组通讯的所有资源.
                lock (m_saveLock)
                {
                    // Dictionary.Remove returns false for an absent key, so receiving this event
                    // more than once for the same machine is harmless.
                    m_dicServerNameObject.Remove(communicator.RemoteStringMachineCode);
                }
            }
        }

        /// <summary>
        /// 注销完成后清除该服务器组的缓存.
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">注销事件参数</param>
        private void GlobalServerManager_LogOutCompleted(object sender, LoginOutEventArgs e)
        {
            UiServerTcpCommunication communicator = e.Communicator;
            // Same guard as the lost-connection handler, applied to the logout event's
            // communicator.
            if (communicator != null && !string.IsNullOrEmpty(communicator.RemoteStringMachineCode))
            {
                // 后台线程即将清除与服务器组通讯的所有资源.
                lock (m_saveLock)
                {
                    // Taken under m_saveLock, so a SaveNameObject running at the same moment
                    // either finishes before the subtree is dropped or starts after it.
                    m_dicServerNameObject.Remove(communicator.RemoteStringMachineCode);
                }
            }

        }

        #endregion


        /// <summary>
        /// 取唯一的命名对象信息管理器.
        /// </summary>
        /// <returns></returns>
        public static UiNameObjectInfoManager GetNameObjectInfoManager()
        {
            // The first call runs the private constructor, which subscribes to the server
            // manager's events and checks the leftover directory; later calls return the stored
            // instance.
            if (s_uiNameObjectInfoManager == null)
            {
                s_uiNameObjectInfoManager = new UiNameObjectInfoManager();
            }
            return s_uiNameObjectInfoManager;
        }

        /// <summary>
        /// 注册一个Comm用于监视,使用了动态方式才需要注册
        /// </summary>
        /// <param name="communicator">待监视的Comm</param>
        public void RegisterCommunicator(UiServerTcpCommunication communicator)
        {
            // A null communicator is ignored; for others the handler is removed and then added, so
            // repeated registration leaves exactly one subscription.
            if (communicator != null)
            {
                //先取消,放置多次同时注册的情况
                communicator.MessageBagReceived -= Communication_MessageBagReceived;

                //监听已建立联系的Comm的消息包事件
                communicator.MessageBagReceived += Communication_MessageBagReceived;
            }
        }

        /// <summary>
        /// 取消注册一个Comm用于监视，使用了动态方式才需要取消
        /// </summary>
        /// <param name="communicator">待监视的Comm</param>
        public void UnregisterCommunicator(UiServerTcpCommunication communicator)
        {
            // Removing a handler that was never added has no effect, so this is harmless for
            // communications that were never registered.
            if (communicator != null)
            {
                //取消已建立联系的Comm的消息包事件
                communicator.MessageBagReceived -= Communication_MessageBagReceived; 
            }
        }


         #region ////为即使存储对象而存储的对象信息


         /// <summary>
         /// 从xml配置文件中读取命名对象的即使存储信息.
         /// </summary>
         private void ReadNameObjectImmediateCacheConfig()
         {
             // Cleared before reading, so a missing or unreadable file leaves the dictionary empty
             // rather than holding stale entries.
             m_nameObjectCacheConfigDic.Clear();

             // The config file is read from the workstation config path, not from the cache
             // directory under m_rootPath.
             string cacheCfgFilename = Path.Combine(UiServices.Path.WorkStationConfigPath, m_nameObjectCacheConfigFileName);

             if (File.Exists(cacheCfgFilename))
             {
                 try
                 {
                     XDocument xdoc;
                     // The file is opened read-only with FileShare.Read and closed as soon as
                     // XDocument has loaded it; parsing of elements happens afterwards on the
                     // in-memory document.
                     using (FileStream fileStream = new FileStream(cacheCfgFilename, FileMode.Open, FileAccess.Read, FileShare.Read))
                     {
                         xdoc = XDocument.Load(fileStream);
                     }
                     XElement node = xdoc.Root;
                     if (node != null)
                     {
                         // Only direct NameObject children of the root that carry a classID
                         // attribute are considered. Example: a NameObject element with classID 5,
                         // Id 12 and includeSubs 1 becomes a FilterItem with ClassaID 5, Id 12,
                         // IsSingleNodeFilter true and IsControlSubs true, provided 5 is a named
                         // member of UiClassID.
                         IEnumerable<XElement> xNameObjectsSingle = from xNameObject in node.Elements("NameObject")
                                                                    where xNameObject.Attribute("classID") != null
                                                                    select xNameObject;

                         Type enumClassIDType = typeof(UiClassID);
                         int classIdInt;
                         UiClassID classIDEnum;
                         // Declared outside the loop and set only when an Id attribute parses, so
                         // an entry without a usable Id keeps the id left by an earlier entry,
                         // marked with IsSingleNodeFilter false.
                         int id = 0;
                         bool isIdExit;
                         bool isIncludeSubs;
                         foreach (XElement xNameObject in xNameObjectsSingle)
                         {
                             // A classID that is not an integer skips the element without any log
                             // entry.
                             if (int.TryParse(xNameObject.Attribute("classID").Value, out classIdInt))
                             {
                                 classIDEnum = (UiClassID)classIdInt;
                                 //如果该 ClassID定义了
                                 if (Enum.IsDefined(enumClassIDType, classIDEnum))
                                 {
                                     //Id的配置
                                     if (xNameObject.Attribute("Id") != null
                                         && int.TryParse(xNameObject.Attribute("Id").Value, out classIdInt))
                                     {
                                         id = classIdInt;
                                         isIdExit = true;
                                     }
                                     else
                                     {
                                         isIdExit = false;
                                     }

                                     //如果该 classID 是树形结构的配置
                                     if (xNameObject.Attribute("includeSubs") != null
                                         && int.TryParse(xNameObject.Attribute("includeSubs").Value, out classIdInt))
                                     {
                                         // Any positive integer enables sub-items; 0, negatives or
                                         // text that does not parse leave it disabled.
                                         isIncludeSubs = classIdInt > 0;
                                     }
                                     else
                                     {
                                         isIncludeSubs = false;
                                     }


                                     // For duplicate classID elements the first one in document
                                     // order is kept and later ones are ignored.
                                     if (!m_nameObjectCacheConfigDic.ContainsKey(classIDEnum))
                                     {
                                         FilterItem objectIdentity = new FilterItem();
                                         objectIdentity.ClassaID = (int)classIDEnum;
                                         objectIdentity.Id = id;
                                         objectIdentity.IsSingleNodeFilter = isIdExit;
                                         objectIdentity.IsControlSubs = isIncludeSubs;
                                         m_nameObjectCacheConfigDic.Add(classIDEnum, objectIdentity);
                                     }
                                 }
                             }
                         }
                     }
                 }
                 catch (Exception e)
                 {
                     // XML or I/O errors are logged; entries added before the failure stay in the
                     // dictionary.
                     WelneTro.TestHelper.OutputMsg(string.Format("读取命名对象的即时存储信息失败, 原因: {0}", e.Message), true);
                 }
             }
         }


         /// <summary>
         /// 将NameObject存储到缓存中
         /// </summary>
         /// <param name="communicator">服务器组通讯对象</param>
         /// <param name="serverNO">服务器工作分区号</param>
         /// <param name="classID">类型标识</param>
         /// <param name="Id">对象标识</param>
         public void ImmediateCacheNameObject(UiServerTcpCommunication communicator, UiServerNO serverNO, UiClassID classID, int Id)
         {
         }

         /// <summary>
         /// 将NameObject存储到缓存中
         /// </summary>
         /// <param name="communicator">服务器组通讯对象</param>
         /// <param name="serverNO">服务器工作分区号</param>
         /// <param name="uiObjectIdentity">对象标识</param>
         private void ImmediateCacheNameObject(UiServerTcpCommunication communicator, UiServerNO serverNO, UiObjectIdentity uiObjectIdentity)
         {
             // Unpacks the identity's class id and id and forwards to the public overload.
             this.ImmediateCacheNameObject(communicator, serverNO, uiObjectIdentity.ClassId, uiObjectIdentity.Id);
         }

         /// <summary>
         /// 检查某个类型，标识的命名对象是否需要即使加入缓存中
         /// </summary>
         /// <param name="classID">类型标识</param>
         /// <param name="Id">对象标识</param>
         /// <returns></returns>
         private bool ShouldImmediateCacheNameObject(UiClassID classID, int Id)
         {
             return false;
         }

         /// <summary>
         /// 根据机器码, serverNO, 以及类型和记录标识号, 来取得命名对象的信息
         /// 只有从内存中来.
         /// </summary>
         /// <param name="communicator">服务器的通讯实例</param>
         /// <param name="serverNO">服务器的分区号</param>
         /// <param name="classId">类型标识</param>
         /// <param name="id">记录标识</param>
         /// <returns>命名对象的信息</returns>
         private UiNameObjectDataRecord GetUiNameObjectDataRecord(UiServerTcpCommunication communicator, UiServerNO serverNO, UiClassID classId, int id)
         {
             UiNameObjectDataRecord uiNameObjectDataRecord = null;
             Dictionary<UiServerNO, Dictionary<UiClassID, Dictionary<int, UiNameObjectDataRecord>>> dicTServerNameObject;
             Dictionary<UiClassID, Dictionary<int, UiNameObjectDataRecord>> dicTClassNameObject;
             Dictionary<int, UiNameObjectDataRecord> dicNameObject;

             // communicator must not be null, since its machine code is read directly as the first
             // key.
             string machineCode = communicator.RemoteStringMachineCode;

               // Memory-only lookup: if the machine code, partition or class level is missing the
               // result stays null; nothing is read from disk or requested from the server.
               if (m_dicServerNameObject.TryGetValue(machineCode, out dicTServerNameObject) && dicTServerNameObject.TryGetValue(serverNO, out dicTClassNameObject)
                   && dicTClassNameObject.TryGetValue(classId, out dicNameObject))
               {
                   // TryGetValue sets the record to null when the id is absent, so the method
                   // returns null in that case as well.
                   dicNameObject.TryGetValue(id, out uiNameObjectDataRecord);
               }

             return uiNameObjectDataRecord;
         }

         #endregion

        
        
         #region 消息包,服务器组事件处理

         /// <summary>
         /// 从Comm.CurrentCommList中移除了一个Comm后,从消息包接收事件中去掉该Comm的处理
         /// </summary>
         /// <param name="sender">事件发送者</param>
         /// <param name="e">移除Comm的事件参数</param>
         private void GlobalServerManager_CommunicationRemoved(object sender, CommunicationEventArgs e)
         {
             //去掉该Comm的处理
             e.Communication.MessageBagReceived -= Communication_MessageBagReceived;

             // 后台线程即将清除与服务器组通讯的所有资源.
             if (e.Communication != null && !string.IsNullOrEmpty(e.Communication.RemoteStringMachineCode))
             {
                 // The lock keeps this removal from interleaving with a SaveNameObject that is
                 // building the same machine's subtree.
                 lock (m_saveLock)
                 {
                     m_dicServerNameObject.Remove(e.Communication.RemoteStringMachineCode);
                 }
             }
         }

         /// <summary>
         /// 有新的Comm建立起与服务器的连接时,为该Comm添加消息包接收的事件
         /// </summary>
         /// <param name="sender">事件发送者</param>
         /// <param name="e">创建Comm的事件参数</param>
         private void GlobalServerManager_CommunicationCreated(object sender, CommunicationEventArgs e)
         {
             // Each new communication gets the handler; unlike RegisterCommunicator there is no -=
             // first.
             e.Communication.MessageBagReceived += Communication_MessageBagReceived;
         }

         /// <summary>
         /// 与服务器通讯, 收到服务器响应的消息包后的事件处理. 主要针对修改和删除
         /// </summary>
         /// <param name="sender">指定调用Handle的Comm对象</param>
         /// <param name="e">消息包接收事件参数</param>
         private void Communication_MessageBagReceived(object sender, MessageBagEventArgs e)
         {
             // Runs for every message bag on every subscribed communication; bags that arrive
             // while the communication is not Connected are ignored.
             UiServerTcpCommunication communicator = e.Communication;
             if (e.Communication.State != CommunicationState.Connected)
             {
                 return;
             }

             // The header partition is the key for delete responses and device changes; the update
             // case uses the partition carried by the old object instead.
             UiServerNO targeServerNO = e.MessageBag.Head.ServerNO;
             var commRole = communicator.TopLevelServerNodeID;
             string machineCode = communicator.RemoteStringMachineCode;
             UiMessageBag msgRcv = e.MessageBag;
             Dictionary<UiServerNO, Dictionary<UiClassID, Dictionary<int, UiNameObjectDataRecord>>> dicTServerNameObject;
             Dictionary<UiClassID, Dictionary<int, UiNameObjectDataRecord>> dicTClassNameObject;
             Dictionary<int, UiNameObjectDataRecord> dicNameObject;
             UiNameObjectDataRecord localDataRecord;
             // Only add, delete and update responses and the two device-point commands touch the
             // cache; every other command falls to default and is ignored.
             switch (msgRcv.Head.CommandID)
             {
                 case UiLinkNameObjectCommandId.AddNameObjectRspCmdId:
                     {
                         // A failed add response leaves the cache unchanged.
                         if (!ResultCodeEnumJudgeHelper.IsSucceeded(msgRcv.Head.ErrorCode))
                         {
                             return;
                         }

                         //如果是测试配置文件的对象, 则加入到缓存中.
                         UiNameObject uiNameObject = msgRcv.MessageData[1] as UiNameObject;
                         // MessageData[1] is expected to hold the added object; the as-cast turns
                         // any other type into a no-op. SaveNameObject is called without
                         // saveEvenNotExists, so it writes only for a record already in the index.
                         if (uiNameObject != null && this.ShouldImmediateCacheNameObject(uiNameObject.ObjectClassId, uiNameObject.Id))
                         {
                             SaveNameObject(communicator.RemoteStringMachineCode, uiNameObject, uiNameObject.SaveMode);
                         }
                     }
                     break;
                 case UiLinkNameObjectCommandId.DelNameObjectRspCmdId:
                     {
                         // The identity comes from MessageData[0]; DeleteNameObject acts only when
                         // that record is indexed for this machine and header partition, so
                         // objects that were never cached are ignored.
                         UiMessageBag msgRnd = e.MessageBag;
                         UiObjectIdentity uiObjectIdentity = (UiObjectIdentity)msgRnd.MessageData[0];
                         DeleteNameObject(communicator.RemoteStringMachineCode, targeServerNO, uiObjectIdentity.ClassId, uiObjectIdentity.Id);
                     }
                     break;
                 case UiLinkNameObjectCommandId.UpdateNameObjectRspCmdId:
                     {
                         SendBagCallback suspendSendBagCallback = null;
                         UiMessageBag msgRnd = e.MessageBag;
                         // Becomes true once the cached copy is found stale, has been dropped and
                         // has been requested again; it keeps the later immediate-cache step from
                         // running for that object.
                         bool isServerDeleted = false;
                         UiNameObject saveOldNameObject = null;
                         UiObjectSaveMode saveMode = 0;
                         // With fewer than three data items, saveOldNameObject stays null and
                         // saveMode stays 0, so the rest of the case does nothing.
                         if (msgRnd.MessageData.Count >= 3)
                         {
                             saveMode = (UiObjectSaveMode)msgRnd.MessageData[0];
                             saveOldNameObject = msgRnd.MessageData[2] as UiNameObject;
                         }
                         // A zero save mode means nothing was asked to be saved, so the cached
                         // copy is not compared at all.
                         if (saveOldNameObject != null && saveMode != 0)
                         {
                             if (m_dicServerNameObject.TryGetValue(machineCode, out dicTServerNameObject)
                                 && dicTServerNameObject.TryGetValue(saveOldNameObject.ServerNO, out dicTClassNameObject)
                                 && dicTClassNameObject.TryGetValue(saveOldNameObject.ObjectClassId, out dicNameObject)
                                 && dicNameObject.TryGetValue(saveOldNameObject.Id, out localDataRecord))
                             {
                                 // Stale check: the cached record's modification time differs from
                                 // the one on the old object in the response. Example: the record
                                 // holds T1 and the response carries T2; the record and its file
                                 // are deleted and the object is fetched again with the full mask.
                                 if (localDataRecord.ModifiedTime != saveOldNameObject.ModifyTime)
                                 {
                                     isServerDeleted = true;
                                     //先删除
                                     DeleteNameObject(communicator.RemoteStringMachineCode, saveOldNameObject.ServerNO, saveOldNameObject.ObjectClassId, saveOldNameObject.Id);

                                     //将saveMode设置成全部的保存方式
                                     saveMode = (UiObjectSaveMode)0x00FFFFFF;

                                     //删除之后，再去取最新的对象并覆盖或加入硬盘
                                     UiMessageBag msgRnd2 = new UiMessageBag(UiLinkNameObjectCommandId.GetNameObjectReqCmdId, targeServerNO);
                                     // The request payload is the save mode followed by a
                                     // one-element identity list, the same shape
                                     // UpdateNameObjectCache and TestIsLatestNameObject build.
                                     msgRnd2.MessageData.Add(saveMode);
                                     msgRnd2.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity(saveOldNameObject.ObjectClassId, saveOldNameObject.Id) });

                                     // The lambda captures machineCode and the widened saveMode,
                                     // so the refetched object is saved under the same machine
                                     // code with the full mask once the response arrives.
                                     communicator.SendMessageBag(msgRnd2, suspendSendBagCallback = (UiServerTcpCommunication comm, UiMessageBag msgRnd_, UiMessageBag msgRst_) =>
                                     {
                                         if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd_.Head.ErrorCode))
                                         {
                                             List<UiNameObject> uiEvent = msgRnd_.MessageData[1] as List<UiNameObject>;
                                             if (uiEvent != null && uiEvent.Count > 0)
                                             {
                                                 UiNameObject uiNameObject = uiEvent[0];
                                                 // saveEvenNotExists is true because DeleteNameObject
                                                 // has just removed the record; without it
                                                 // SaveNameObject would find no record and skip the
                                                 // write.
                                                 SaveNameObject(machineCode, uiNameObject, saveMode, true);
                                             }
                                         }
                                     });

                                 }
                             }
                         }

                         // Reached when the response carried an old object but no stale cached
                         // copy was found, which includes the case where the object is not cached
                         // at all.
                         if (!isServerDeleted && saveOldNameObject != null)
                         {
                             //如果服务器的对象没有删除，说明服务器的版本没有改变，则查看缓存里的对象是否是更新了的，如果是更新了的，则将缓存中的对象存储.
                             ImmediateCacheNameObject(communicator, saveOldNameObject.ServerNO, saveOldNameObject.ObjectClassId, saveOldNameObject.Id);
                         }
                     }
                     break;
                 #region 设备
                 case 0x2F001:    //设备点变化
                 case 0x2F005:    //设备点变化

                     {

                         // Device-change payload: MessageData[0] and [1] hold a class id and an
                         // id, and MessageData[2] holds the list of changed points.
                         UiClassID deviceTypeId = (UiClassID)msgRcv.MessageData[0];
                         int deviceId = (int)msgRcv.MessageData[1];
                         List<DevicePoint> listDevice = msgRcv.MessageData[2] as List<DevicePoint>;

                         // A missing or empty point list ends handling at once.
                         if (listDevice == null || listDevice.Count <= 0)
                         {
                             return;
                         }

                         // Only points already indexed for this machine and header partition are
                         // touched; points that were never cached are skipped.
                         foreach (DevicePoint dp in listDevice)
                         {
                             if (
                                    m_dicServerNameObject.TryGetValue(machineCode, out dicTServerNameObject)
                                    && dicTServerNameObject.TryGetValue(msgRcv.Head.ServerNO, out dicTClassNameObject)
                                    && dicTClassNameObject.TryGetValue(dp.DeviceType, out dicNameObject)
                                    && dicNameObject.TryGetValue(dp.ID, out localDataRecord)
                                )
                             {
                                 //值更新时需要取新的设备点.
                                 localDataRecord.HasSynchronizedFromServer = false;

                                 // HasSynchronizedFromServer has just been cleared, so a later
                                 // SaveNameObject for this point writes its file even when the
                                 // modification time and the mask are unchanged.
                                 UiObjectSaveMode saveMode = localDataRecord.SaveMode;

                                 // When the cached mask lacks SaveWithValue, only the sync flag is
                                 // cleared and the file keeps its old value until this point is
                                 // saved again.
                                 if ((saveMode & UiObjectSaveMode.SaveWithValue) == UiObjectSaveMode.SaveWithValue)
                                 {
                                     // The full cached object is reloaded from disk with the
                                     // record's own mask, given the new raw value, then written
                                     // back under that same mask.
                                     UiDevicePoint up = GetNameObjectFromDisk(machineCode, dp.DeviceType, dp.ID, saveMode) as UiDevicePoint;

                                     if (up != null)
                                     {
                                         try
                                         {
                                             up.SetValue(dp.DataBytes);

                                             SaveNameObject(machineCode, up, saveMode);
                                         }
                                         catch (Exception ex)
                                         {

                                             // A failure to apply the value or to save is logged
                                             // with the device type, and the loop goes on to the
                                             // next point.
                                             WelneTro.TestHelper.OutputMsg(string.Format("设备点值更新时更新设备点({1})缓存失败, 原因: {0}", ex.Message, dp.DeviceType), true);
                                         }

                                     }
                                     else
                                     {
                                         // A missing or unreadable file is logged; the record
                                         // stays marked as not synchronized.
                                         WelneTro.TestHelper.OutputMsg(string.Format("从硬盘获取缓存的设备点失败, 类型为: {0}", dp.DeviceType), true);
                                     }
                                 }


                             }
                         }


                     }
                     break;
                 #endregion

                 default:
                     break;
             }
         }

         #endregion

 

        #region ////取对象的各种方法

        /// <summary>
        /// 批量取服务器上的命名对象, 从当前的Comm上取.
        /// </summary>
        /// <typeparam name="T">命名对象的类型, 必须是UiNameObject的派生类.</typeparam>
        /// <param name="communicator">与服务器通讯的Comm对象</param>
        /// <param name="serverNO">服务器分区号</param>
        /// <param name="objectIdentityList">命名对象的对象标识列表</param>
        /// <param name="GotNameObjectAction">每取到一个命名对象之后的操作</param>
        /// <param name="uiObjectSaveMode">取每个命名对象的时使用的掩码</param>
        /// <param name="GotNameObjectCompleted">全部命名对象都被取到后的操作,可以为null.</param>
        public void GetMultiNameObject<T>(UiServerTcpCommunication communicator, UiServerNO serverNO, List<UiObjectIdentity> objectIdentityList, System.Action<T> GotNameObjectAction, UiObjectSaveMode uiObjectSaveMode = UiObjectSaveMode.Header, System.Action GotNameObjectCompleted = null) where T : UiNameObject
        {
            // A null communicator, a null or empty list or a null per-item action does nothing in
            // this overload; GotNameObjectCompleted is not called in that case.
            if (communicator != null && objectIdentityList != null && objectIdentityList.Count > 0 && GotNameObjectAction != null)
            {
                // Every identity is paired with the same partition, keeping list order, so the
                // partition-aware overload can walk the list.
                List<UiObjectIdentityWithServerNO> targeObjectIdentitList = new List<UiObjectIdentityWithServerNO>(objectIdentityList.Count);

                foreach (UiObjectIdentity objectIdentity in objectIdentityList)
                {
                    targeObjectIdentitList.Add(new UiObjectIdentityWithServerNO(objectIdentity, serverNO));
                }

                this.GetMultiNameObject<T>(communicator, targeObjectIdentitList, GotNameObjectAction, uiObjectSaveMode, GotNameObjectCompleted);
            }
        }

        /// <summary>
        /// 批量取服务器上的命名对象, 从当前的Comm上取.
        /// </summary>
        /// <typeparam name="T">命名对象的类型, 必须是UiNameObject的派生类.</typeparam>
        /// <param name="communicator">与服务器通讯的Comm对象</param>
        /// <param name="objectIdentityList">命名对象的对象标识列表</param>
        /// <param name="GotNameObjectAction">每取到一个命名对象之后的操作</param>
        /// <param name="uiObjectSaveMode">取每个命名对象的时使用的掩码</param>
        /// <param name="GotNameObjectCompleted">全部命名对象都被取到后的操作,可以为null.</param>
        public void GetMultiNameObject<T>(UiServerTcpCommunication communicator, List<UiObjectIdentityWithServerNO> objectIdentityList, System.Action<T> GotNameObjectAction, UiObjectSaveMode uiObjectSaveMode = UiObjectSaveMode.Header, System.Action GotNameObjectCompleted = null) where T : UiNameObject
        {
            // Starts the walk at index 0.
            GetMultiNameObject<T>(communicator, objectIdentityList, GotNameObjectAction, uiObjectSaveMode, GotNameObjectCompleted, 0);
        }

        /// <summary>
        /// 批量取服务器上的命名对象, 从当前的Comm上取.
        /// </summary>
        /// <typeparam name="T">命名对象的类型, 必须是UiNameObject的派生类.</typeparam>
        /// <param name="communicator">与服务器通讯的Comm对象</param>
        /// <param name="objectIdentityList">命名对象的对象标识列表</param>
        /// <param name="GotNameObjectAction">每取到一个命名对象之后的操作</param>
        /// <param name="uiObjectSaveMode">取每个命名对象的时使用的掩码</param>
        /// <param name="GotNameObjectCompleted">全部命名对象都被取到后的操作,可以为null.</param>
        /// <param name="index">下一个命名对象的对象标识的索引,供内部循环使用.</param>
        private void GetMultiNameObject<T>(UiServerTcpCommunication communicator, List<UiObjectIdentityWithServerNO> objectIdentityList, System.Action<T> GotNameObjectAction, UiObjectSaveMode uiObjectSaveMode = UiObjectSaveMode.Header, System.Action GotNameObjectCompleted = null, int index = 0) where T : UiNameObject
        {
            //此处必须增加索引,以防lambda表达式不支持ref参数
            if (communicator != null && objectIdentityList != null && objectIdentityList.Count > 0 && index < objectIdentityList.Count && GotNameObjectAction != null)
            {
                // Items are fetched one at a time: the next index is requested only from inside
                // the previous item's callback, so GotNameObjectAction runs in list order.
                // Example: with three identities, index 0 is fetched, its callback asks for 1,
                // then 2, then 3 fails the bounds check and GotNameObjectCompleted runs.
                UiObjectIdentityWithServerNO uiTargeObjectIdentitListWithServerNO = objectIdentityList[index];
                UiServerNO serverNO = uiTargeObjectIdentitListWithServerNO.ServerNO;
                UiObjectIdentity uiObjectIdentity = objectIdentityList[index].ObjectIdentity;
                this.GetNameObject<T>(communicator, serverNO, uiObjectIdentity.ClassId, uiObjectIdentity.Id, delegate(T nameObject)
                {
                    if (GotNameObjectAction != null)
                    {
                        GotNameObjectAction(nameObject);
                    }
                    //内部循环时来使用的Action方法,要根据传入的索引值进行下次循环.
                    index++;
                    this.GetMultiNameObject<T>(communicator, objectIdentityList, GotNameObjectAction, uiObjectSaveMode, GotNameObjectCompleted, index);
                }, uiObjectSaveMode, false);
            }
            else
            {
                // Reached after the last item, and also at once for a null communicator, an empty
                // list or a null action, so completion is called in all of those cases.
                if (GotNameObjectCompleted != null)
                {
                    GotNameObjectCompleted();
                }
            }
        }

        public void GetMultiNameObject<T>(UiServerTcpCommunication communicator, UiServerNO serverNO, List<UiObjectIdentity> objectIdentityList, System.Action<T, System.Action<bool>> GotNameObjectAction, UiObjectSaveMode uiObjectSaveMode = UiObjectSaveMode.Header, System.Action GotNameObjectCompleted = null) where T : UiNameObject
        {
            // Entry point for the confirmed walk, starting at index 0.
            this.GetMultiNameObject<T>(communicator, serverNO, objectIdentityList, GotNameObjectAction, uiObjectSaveMode, GotNameObjectCompleted, 0);
        }

        /// <summary>
        /// 批量取服务器上的命名对象, 从当前的Comm上取. 取到一个命名对象之后, 由调用者确认后才继续取下一个命名对象.
        /// </summary>
        /// <typeparam name="T">命名对象的类型, 必须是UiNameObject的派生类.</typeparam>
        /// <param name="communicator">与服务器通讯的Comm对象</param>
        /// <param name="serverNO">服务器分区号</param>
        /// <param name="objectIdentityList">命名对象的对象标识列表</param>
        /// <param name="GotNameObjectAction">每取到一个命名对象之后的操作</param>
        /// <param name="uiObjectSaveMode">取每个命名对象的时使用的掩码</param>
        /// <param name="GotNameObjectCompleted">全部命名对象都被取到后的操作,可以为null.</param>
        /// <param name="index"></param>
        private void GetMultiNameObject<T>(UiServerTcpCommunication communicator, UiServerNO serverNO, List<UiObjectIdentity> objectIdentityList, System.Action<T, System.Action<bool>> GotNameObjectAction, UiObjectSaveMode uiObjectSaveMode = UiObjectSaveMode.Header, System.Action GotNameObjectCompleted = null, int index = 0) where T : UiNameObject
        {
            // In this variant the caller's Action<bool> drives progress: true moves on to the next
            // identity or finishes; false stops the walk silently, with no further fetch and no
            // completion call.
            if (communicator != null && objectIdentityList != null && objectIdentityList.Count > 0 && index < objectIdentityList.Count && GotNameObjectAction != null)
            {
                UiObjectIdentity objectIdentity = objectIdentityList[index];
                this.GetNameObject<T>(communicator, serverNO, objectIdentity.ClassId, objectIdentity.Id,
                    delegate(T nameObject)
                    {
                        if (GotNameObjectAction != null)
                        {
                            GotNameObjectAction(nameObject, (result) =>
                            {
                                if (result)
                                {
                                    index++;

                                    // The bounds check is made inside the callback, so completion
                                    // after the last confirmed item is called from here and not
                                    // from the outer else.
                                    if (index < objectIdentityList.Count)
                                    {
                                        this.GetMultiNameObject<T>(communicator, serverNO, objectIdentityList, GotNameObjectAction, uiObjectSaveMode, GotNameObjectCompleted, index);
                                    }
                                    else
                                    {
                                        if (GotNameObjectCompleted != null)
                                        {
                                            GotNameObjectCompleted();
                                        }
                                    }
                                }
                            });
                        }
                    },
                    uiObjectSaveMode, false);
            }
            else
            {
                // Reached only when the first call already fails its checks, such as an empty list
                // or a null communicator; completion is still called then.
                if (GotNameObjectCompleted != null)
                {
                    GotNameObjectCompleted();
                }
            }
        }
        #endregion

        #region ////更新命名对象的缓存

        /// <summary>
        /// 更新命名对象的缓存。
        /// </summary>
        /// <typeparam name="T">命名对象的类型, 必须是UiNameObject的派生类.</typeparam>
        /// <param name="communicator">与服务器通讯的Comm对象</param>
        /// <param name="uiObjectIdentityWithServerNO">命名对象的对象标识及对应的服务器编号</param>
        /// <param name="GotNameObjectAction">每取到一个命名对象之后的操作, 可以为null</param>
        /// <param name="uiObjectSaveMode">取每个命名对象的时使用的掩码</param>
        private void UpdateNameObjectCache<T>(UiServerTcpCommunication communicator, UiObjectIdentityWithServerNO uiObjectIdentityWithServerNO,System.Action<T> GotNameObjectAction, UiObjectSaveMode uiObjectSaveMode) where T : UiNameObject
        {
            // A null or closed communicator reports null to the action at once, with no request
            // sent.
            if (communicator != null && communicator.IsOpen)
            {
                //创建一个用于获取对象信息的消息包，以MessageBag设置的回调方法触发时的参数进行判定是否获取到服务器上的值
                UiMessageBag msgRnd = new UiMessageBag(UiLinkNameObjectCommandId.GetNameObjectReqCmdId, uiObjectIdentityWithServerNO.ServerNO);

                //保存的方式 与 查询对象的 标识
                msgRnd.MessageData.Add(uiObjectSaveMode);
                // One identity is sent per request; the response carries the objects found in
                // MessageData[1].
                msgRnd.MessageData.Add(new List<UiObjectIdentity>() { uiObjectIdentityWithServerNO.ObjectIdentity });

                //消息发送
                communicator.SendMessageBag(msgRnd, delegate(UiServerTcpCommunication comm, UiMessageBag msgRnd_, UiMessageBag msgRst_)
                {
                    // On success with at least one object, the first object is saved when
                    // ShouldImmediateCacheNameObject allows it, then passed to the action cast to
                    // T; an error code or an empty list reports null.
                    if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd_.Head.ErrorCode))
                    {
                        List<UiNameObject> uiNameObjectList = msgRnd_.MessageData[1] as List<UiNameObject>;
                        if (uiNameObjectList != null && uiNameObjectList.Count > 0)
                        {
                            UiNameObject uiNameObject = uiNameObjectList[0];

                            if (ShouldImmediateCacheNameObject(uiNameObject.ObjectClassId, uiNameObject.Id))
                            {
                                SaveNameObject(comm.RemoteStringMachineCode, uiNameObject, uiObjectSaveMode);
                            }

                            if (GotNameObjectAction != null)
                            {
                                GotNameObjectAction((T)uiNameObject);
                            }
                        }
                        else
                        {
                            if (GotNameObjectAction != null)
                            {
                                GotNameObjectAction(null);
                            }
                        }
                    }
                    else
                    {
                        if (GotNameObjectAction != null)
                        {
                            GotNameObjectAction(null);
                        }
                    }
                });
            }
            else
            {
                // Only the offline path wraps the action in try, so an exception from the action
                // there is logged instead of reaching the caller.
                try
                {
                    if (GotNameObjectAction != null)
                    {
                        GotNameObjectAction(null);
                    }
                }
                catch(Exception ex)
                {
                    WelneTro.TestHelper.OutputStackTraceMsg(string.Format("更新对象缓存 调用失败GotNameObjectAction(null) 原因: {0}", ex.Message), true);  
                }
            }
        }
        #endregion

        #region 是否是最新版本
        /// <summary>
        /// 检查命名对象是否是服务器端的最新版本
        /// </summary>
        /// <param name="communicator">服务器的通讯</param>
        /// <param name="uiNameObject">命名对象实例</param>
        /// <param name="testResult">检查的结果回调方法. true - 是最新的版本</param>
        private void TestIsLatestNameObject(UiServerTcpCommunication communicator, UiNameObject uiNameObject, System.Action<bool> testResult)
        {
            // Asks the server for the header only, which is enough to compare modification times;
            // a null communicator, a closed one or a null object all report false.
            if (communicator != null && communicator.IsOpen && uiNameObject != null && testResult != null)
            {
                //创建一个用于获取对象信息的消息包，以MessageBag设置的回调方法触发时的参数进行判定是否获取到服务器上的值
                UiMessageBag msgRnd = new UiMessageBag(UiLinkNameObjectCommandId.GetNameObjectReqCmdId, uiNameObject.ServerNO);

                //保存的方式 与 查询对象的 标识
                msgRnd.MessageData.Add(UiObjectSaveMode.Header);
                msgRnd.MessageData.Add(new List<UiObjectIdentity>() { new UiObjectIdentity(uiNameObject.ObjectClassId, uiNameObject.Id) });

                //消息发送
                communicator.SendMessageBag(msgRnd, delegate(UiServerTcpCommunication comm, UiMessageBag msgRnd_, UiMessageBag msgRst_)
                    {
                        if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd_.Head.ErrorCode))
                        {
                            List<UiNameObject> uiEvent = msgRnd_.MessageData[1] as List<UiNameObject>;
                            if (uiEvent != null && uiEvent.Count > 0)
                            {
                                // true only when the local object's ModifyTime equals that of the
                                // first returned object; for example, equal times report true and
                                // any difference reports false.
                                testResult(uiNameObject.ModifyTime == uiEvent[0].ModifyTime);
                            }
                            else
                            {
                                testResult(false);
                            }
                        }
                        else
                        {
                            // An error code in the response is reported as not latest.
                            testResult(false);
                        }
                    });
            }
            else
            {
                if (testResult != null)
                {
                    // Invalid input still reports false as long as a callback was supplied.
                    testResult(false);
                }
            }
        }
        #endregion

        /// <summary>
        /// 指定的类型是否应该直接从服务器上取
        /// </summary>
        /// <param name="classID"></param>
        /// <returns></returns>
        private bool GetFromServerFirstTime(UiClassID classID)
        {
            bool result = false;
            // The result comes only from UiNameObject.IsDerivedFrom checked against UiClassID.UCC.
            result = UiNameObject.IsDerivedFrom(classID, UiClassID.UCC);
            return result;
        }

        #region 读取/存储/删除文件

        #region 命名对象相关
        /// <summary>
        /// 根据机器码, 类型, 记录标识来获取硬盘上的命名对象
        /// </summary>
        /// <param name="machineCode">机器码</param>
        /// <param name="classId">类型标识</param>
        /// <param name="id">记录标识</param>
        /// <param name="uiObjectSaveMode">保存的模式</param>
        /// <returns>命名对象, 可能为空值</returns>
        private UiNameObject GetNameObjectFromDisk(string machineCode, UiClassID classId, int id, UiObjectSaveMode uiObjectSaveMode)
        {
            // Returns null for an empty machine code, a zero mask, a missing directory or file, or
            // any exception while reading or deserialising.
            UiNameObject nameObject = null;
            try
            {
                if (!string.IsNullOrEmpty(machineCode) && uiObjectSaveMode != 0)
                {
                    // The path layout is root, machine code, class id as text, then id plus .Dat;
                    // it matches the paths SaveNameObject writes and DeleteNameObject removes.
                    string classPathString = Path.Combine(m_rootPath, machineCode, classId.ToString());
                    if (Directory.Exists(classPathString))
                    {
                        string filePath = Path.Combine(classPathString, id.ToString() + this.m_fileExtension);
                        if (File.Exists(filePath))
                        {
                            using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                // The buffer is sized to the whole file, which holds exactly one
                                // serialised object.
                                byte[] dataBytes = new byte[fileStream.Length];
                                fileStream.Read(dataBytes, 0, dataBytes.Length);
                                // The caller's mask is handed to CreateObject, so the same file
                                // can be read back with a different mask than the one it was saved
                                // with.
                                nameObject = UiNameObject.CreateObject(dataBytes, 0, dataBytes.Length, uiObjectSaveMode);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                nameObject = null;
            }
            return nameObject;
        }

        /// <summary>
        /// 存储命名对象, 如果已存在则更新
        /// </summary>
        /// <param name="machineCode">客户端机器码</param>
        /// <param name="uiNameObject">命名对象</param>
        /// <param name="saveMode">保存方式</param>
        private void SaveNameObject(string machineCode, UiNameObject uiNameObject, UiObjectSaveMode saveMode, bool saveEvenNotExists = false)
        {
            // An empty machine code or a null object is ignored without any change.
            if (!string.IsNullOrEmpty(machineCode) && uiNameObject != null)
            {
                // Index updates and the file write happen under one lock, so two saves of the same
                // object cannot interleave their file deletion and creation.
                lock (m_saveLock)
                {
                    bool isModifyTimeIdentityWithNameObject = false; //是否需要存储.

                    //创建对象树
                    Dictionary<UiServerNO, Dictionary<UiClassID, Dictionary<int, UiNameObjectDataRecord>>> dicServerNameObject;
                    // Missing index levels are created on demand, even when nothing ends up being
                    // written, so empty branches can remain afterwards.
                    if (!m_dicServerNameObject.TryGetValue(machineCode, out dicServerNameObject))
                    {
                        dicServerNameObject = new Dictionary<UiServerNO, Dictionary<UiClassID, Dictionary<int, UiNameObjectDataRecord>>>();
                        m_dicServerNameObject.Add(machineCode, dicServerNameObject);
                    }
                    Dictionary<UiClassID, Dictionary<int, UiNameObjectDataRecord>> dicNameObject;
                    if (!dicServerNameObject.TryGetValue(uiNameObject.ServerNO, out dicNameObject))
                    {
                        dicNameObject = new Dictionary<UiClassID, Dictionary<int, UiNameObjectDataRecord>>();
                        dicServerNameObject.Add(uiNameObject.ServerNO, dicNameObject);
                    }
                    Dictionary<int, UiNameObjectDataRecord> dicNameObjectID;
                    if (!dicNameObject.TryGetValue(uiNameObject.ObjectClassId, out dicNameObjectID))
                    {
                        dicNameObjectID = new Dictionary<int, UiNameObjectDataRecord>();
                        dicNameObject.Add(uiNameObject.ObjectClassId, dicNameObjectID);
                    }
                    UiNameObjectDataRecord uiNameObjectDataRecord;
                    // An existing record is rewritten when the modification time differs, the sync
                    // flag is cleared, or the requested mask is not fully covered. Example: record
                    // mask Header and request Header with SaveWithValue gives (Header & request)
                    // != request, so the file is rewritten.
                    if (dicNameObjectID.TryGetValue(uiNameObject.Id, out uiNameObjectDataRecord))
                    {
                        isModifyTimeIdentityWithNameObject = uiNameObject.ModifyTime != uiNameObjectDataRecord.ModifiedTime
                            || !uiNameObjectDataRecord.HasSynchronizedFromServer
                            || ((uiNameObjectDataRecord.SaveMode & saveMode) != saveMode);
                    }
                    else if (saveEvenNotExists)
                    {
                        uiNameObjectDataRecord = new UiNameObjectDataRecord();
                        dicNameObjectID.Add(uiNameObject.Id, uiNameObjectDataRecord);

                        isModifyTimeIdentityWithNameObject = true;
                    }

                    if (isModifyTimeIdentityWithNameObject)
                    {
                        // The record is brought in line with the object being written: its time,
                        // its mask and the synchronized flag.
                        uiNameObjectDataRecord.ModifiedTime = uiNameObject.ModifyTime;
                        uiNameObjectDataRecord.SaveMode = saveMode;
                        uiNameObjectDataRecord.HasSynchronizedFromServer = true;

                        //do the filesytstem stuffs.
                        string classPathString = Path.Combine(m_rootPath, machineCode, uiNameObject.ObjectClassId.ToString());
                        // CreateDirectory also creates the machine-code folder if needed; this
                        // call sits outside the try, so an I/O error here reaches the caller.
                        if (!Directory.Exists(classPathString))
                        {
                            Directory.CreateDirectory(classPathString);
                        }
                        try
                        {
                            byte[] dataBytes = uiNameObject.ToBytes();
                            if (dataBytes != null)
                            {
                                string filePath = Path.Combine(classPathString, uiNameObject.Id + m_fileExtension);
                                if (File.Exists(filePath))
                                {
                                    // Clearing the attributes removes read-only, so the delete
                                    // succeeds; the old file must be gone because the stream below
                                    // opens with CreateNew.
                                    File.SetAttributes(filePath, FileAttributes.Normal);
                                    File.Delete(filePath);
                                }
                                // FileShare.Read lets readers open the file while it is being
                                // written; any exception during serialisation or writing is
                                // swallowed by the catch below.
                                using (FileStream fileStream = new FileStream(filePath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read))
                                {
                                    fileStream.Write(dataBytes, 0, dataBytes.Length);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 根据指定的类型和记录标识号从缓存文件夹上删除命名对象记录的文件
        /// </summary>
        /// <param name="machineCode">服务器机器码</param>
        /// <param name="serverNO">服务器分区号</param>
        /// <param name="classId">命名对象的类型</param>
        /// <param name="id">记录的唯一标识</param>
        private void DeleteNameObject(string machineCode, UiServerNO serverNO, UiClassID classId, int id)
        {
            Dictionary<UiServerNO, Dictionary<UiClassID, Dictionary<int, UiNameObjectDataRecord>>> dicServerNameObject = null;
            Dictionary<UiClassID, Dictionary<int, UiNameObjectDataRecord>> dicNameObject = null;
            Dictionary<int, UiNameObjectDataRecord> dicNameObjectID = null;
            // Acts only when the record is in the index for that machine, partition and class; a
            // file with no matching record is left on disk.
            if (!string.IsNullOrEmpty(machineCode)
                 && m_dicServerNameObject.TryGetValue(machineCode, out dicServerNameObject)
                && dicServerNameObject.TryGetValue(serverNO, out dicNameObject)
                && dicNameObject.TryGetValue(classId, out dicNameObjectID)
                && dicNameObjectID.ContainsKey(id))
            {
                try
                {
                    // The record leaves the index before the file is deleted, and any file error
                    // is ignored, so the index no longer refers to the file either way.
                    dicNameObjectID.Remove(id);
                    // Same path layout as SaveNameObject; the partition is not part of the path,
                    // only of the index key.
                    string classPathString = Path.Combine(m_rootPath, machineCode, classId.ToString());
                    if (Directory.Exists(classPathString))
                    {
                        string filePath = Path.Combine(classPathString, id.ToString() + m_fileExtension);
                        if (File.Exists(filePath))
                        {
                            File.SetAttributes(filePath, FileAttributes.Normal);
                            File.Delete(filePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }
        #endregion
        #endregion
    }
}
