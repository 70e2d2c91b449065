/*
 * Sends device command messages and, when a result callback is supplied, matches later
 * remote-control record messages back to the request that caused them. Send20003MessageBag appends
 * a fresh action order number to the request's extension bytes, records the request in shared
 * static tables under its communication, and subscribes to that communication's
 * MessageBagReceived. communication_MessageBagReceived reads the number back from the tail of the
 * record's extension bytes and checks the remaining bytes against what was sent. If they match, it
 * removes the entry and calls the callback. s_actionLock guards both static tables, the order
 * counter has its own lock, and a communication's handler is removed once it has no pending
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessageCommonStruct;

namespace WelneTro.UiMessage
{
    /// <summary>
    /// 往双向数据通信发送 0x20003 消息的辅助类
    /// </summary>
    public static class UiMsg20003Helper
    {
        /// <summary>
        /// The last order number handed out, read and changed only inside GetAvailableActionOrderID
        /// under s_actionOrderLock.
        /// </summary>
        static int s_actionOrderID = 0;
        /// <summary>
        /// Guards s_actionIDSet, s_actionNotifyInfoDic and each per-communication dictionary inside
        /// it, and every read and write of them in this class takes this lock.
        /// </summary>
        static readonly object s_actionLock = new object();
        /// <summary>
        /// Kept separate from s_actionLock, so allocating an order number never waits on table
        /// updates.
        /// </summary>
        static readonly object s_actionOrderLock = new object();

        /// <summary>
        /// 联动动作ID集合
        /// </summary>
        static readonly HashSet<int> s_actionIDSet = new HashSet<int>();

        /// <summary>
        /// 当前请求动作返回管理
        /// </summary>
        static readonly Dictionary<UiServerTcpCommunication, Dictionary<int, ActionNotifyInfo>> s_actionNotifyInfoDic = new Dictionary<UiServerTcpCommunication, Dictionary<int, ActionNotifyInfo>>();

        #region 动作联动信息

        /// <summary>
        /// One pending request: it keeps the original extension bytes for comparison with the
        /// reply, together with the callback and the sent bag that are passed back to it.
        /// </summary>
        private class ActionNotifyInfo
        {
            /// <summary>
            /// 联动动作ID
            /// </summary>
            public int ActionID { get; set; }

            /// <summary>
            /// 扩展信息
            /// </summary>
            public byte[] ExtendParam { get; set; }

            /// <summary>
            /// 动作事务号
            /// </summary>
            public int ActionOrderID { get; set; }

            /// <summary>
            /// 动作结果回调
            /// </summary>
            public ActionResultCallback ResultBagCallback { get; set; }

            /// <summary>
            /// 发送包
            /// </summary>
            public UiMessageBag SendMsgBag { get; set; }
        }

        #endregion

        #region 0x20003 消息特有方法

        /// <summary>
        /// Returns -1 when nothing is tracked: a null or closed communication, a null bag, a
        /// different command, fewer than five data items, or no result callback. In that last case
        /// the bag is still sent. Otherwise it returns the order number written into the bag, which
        /// is at least 1.
        /// </summary>
        public static int Send20003MessageBag(this UiServerTcpCommunication communication, UiMessageBag uiMsg_0x20003, SendBagCallback responseBagCallback = null, ActionResultCallback resultBagCallback = null)
        {
            int actionOrderID = -1;
            if (communication != null && communication.IsOpen && uiMsg_0x20003 != null)
            {
                if (uiMsg_0x20003.Head.CommandID == (int)UiMsgCmd.UiMsgCmd_SendDeviceCommand
                    && uiMsg_0x20003.MessageData.Count >= 5)
                {
                    if (resultBagCallback != null)
                    {
                        // Index 1 must hold a boxed int, or the unboxing cast throws before
                        // anything is registered.
                        int actionID = (int)uiMsg_0x20003.MessageData[1];
                        byte[] extendParam = uiMsg_0x20003.MessageData[4] as byte[];
                        // A missing or non-byte-array extension is treated as empty, so the sent
                        // extension is then just the order number.
                        if (extendParam == null)
                        {
                            extendParam = new byte[0];
                        }

                        ActionNotifyInfo actionNotifyInfo = new ActionNotifyInfo();
                        actionOrderID = GetAvailableActionOrderID();

                        // The new extension is the original bytes followed by the order number,
                        // and the receive handler reads the number from the last four bytes and
                        // compares the rest with the stored copy.
                        var ms = new System.IO.MemoryStream();
                        ParseUtility.WriteObject(ms, extendParam);
                        ParseUtility.WriteObject(ms, actionOrderID);
                        var newExtendParam = ms.ToArray();

                        actionNotifyInfo.ActionID = actionID;
                        actionNotifyInfo.ActionOrderID = actionOrderID;

                        // Stores the original bytes rather than the extended ones, because those
                        // are what the receiver compares against.
                        actionNotifyInfo.ExtendParam = extendParam;
                        actionNotifyInfo.SendMsgBag = uiMsg_0x20003;
                        actionNotifyInfo.ResultBagCallback = resultBagCallback;
                        // Changes the caller's bag in place, so index 4 holds the extended bytes
                        // when it is sent.
                        uiMsg_0x20003.MessageData[4] = newExtendParam;

                        bool isLockTaken = false;
                        Dictionary<int, ActionNotifyInfo> actionNotifyInfoDicByActionOrderID;

                        try
                        {
                            Monitor.Enter(s_actionLock, ref isLockTaken);

                            if (!s_actionIDSet.Contains(actionID))
                            {
                                // Action IDs are added here and never removed, so the set keeps
                                // every ID that has ever been tracked.
                                s_actionIDSet.Add(actionID);
                            }

                            if (!s_actionNotifyInfoDic.TryGetValue(communication, out actionNotifyInfoDicByActionOrderID))
                            {
                                actionNotifyInfoDicByActionOrderID = new Dictionary<int, ActionNotifyInfo>();
                                s_actionNotifyInfoDic.Add(communication, actionNotifyInfoDicByActionOrderID);

                                // Removing before adding keeps one subscription per communication.
                                // Delegates built from the same static method compare equal, so
                                // this -= matches an earlier +=.
                                communication.MessageBagReceived -= new EventHandler<MessageBagEventArgs>(communication_MessageBagReceived);
                                communication.MessageBagReceived += new EventHandler<MessageBagEventArgs>(communication_MessageBagReceived);
                            }

                            if (!actionNotifyInfoDicByActionOrderID.ContainsKey(actionOrderID))
                            {
                                actionNotifyInfoDicByActionOrderID.Add(actionOrderID, actionNotifyInfo);
                            }
                            else
                            {
                                // The existing entry is kept and the new request is not tracked,
                                // yet the message is still sent and its order number returned.
                                TestHelper.OutputMsg(string.Format("试图添加相同的动作通知结构失败, 动作事务号: {0}", actionOrderID), true);
                            }
                        }
                        finally
                        {
                            if (isLockTaken)
                            {
                                Monitor.Exit(s_actionLock);
                            }
                        }

                        // The lambda captures this local together with the per-communication
                        // dictionary and the order number, which it needs when the response
                        // arrives.
                        SendBagCallback cp_responseBagCallback = responseBagCallback;
                        communication.SendMessageBag(
                            uiMsg_0x20003,
                            (comm, msgRnd, msgRst) =>
                            {
                                // On a failed response the entry is dropped under the lock, and
                                // the handler is unsubscribed if that was the communication's last
                                // pending request. The caller's response callback runs afterwards
                                // either way.
                                if (ResultCodeEnumJudgeHelper.IsFailed(msgRnd.Head.ErrorCode))
                                {
                                    bool isLockTaken1 = false;

                                    try
                                    {
                                        Monitor.Enter(s_actionLock, ref isLockTaken1);

                                        actionNotifyInfoDicByActionOrderID.Remove(actionOrderID);
                                        if (actionNotifyInfoDicByActionOrderID.Count == 0)
                                        {
                                            s_actionNotifyInfoDic.Remove(communication);
                                            communication.MessageBagReceived -= new EventHandler<MessageBagEventArgs>(communication_MessageBagReceived);
                                        }
                                    }
                                    finally
                                    {
                                        if (isLockTaken1)
                                        {
                                            Monitor.Exit(s_actionLock);
                                        }
                                    }
                                }

                                if (cp_responseBagCallback != null)
                                {
                                    cp_responseBagCallback(comm, msgRnd, msgRst);
                                }
                            });
                    }
                    else
                    {
                        communication.SendMessageBag(uiMsg_0x20003, responseBagCallback);
                    }
                }
            }

            return actionOrderID;
        }

        /// <summary>
        /// Runs for every bag on a subscribed communication, but only remote-control record bags
        /// with at least ten data items, a tracked action ID at index 2 and an extension of four
        /// bytes or more at index 7 go further.
        /// </summary>
        private static void communication_MessageBagReceived(object sender, MessageBagEventArgs e)
        {
            var communication = sender as UiServerTcpCommunication;
            var rstBag = e.MessageBag;

            if (communication != null && rstBag != null && rstBag.Head.CommandID == (int)UiMsgCmd.UiMsgCmd_DeviceRemoteCtrlRecord)
            {
                Dictionary<int, ActionNotifyInfo> actionNotifyInfoDicByActionOrderID;
                // This lookup and the s_actionIDSet check run under s_actionLock, since other
                // threads change both collections under it.
                bool isDicFound;
                lock (s_actionLock)
                {
                    isDicFound = s_actionNotifyInfoDic.TryGetValue(communication, out actionNotifyInfoDicByActionOrderID);
                }
                if (isDicFound)
                {
                    if (rstBag.MessageData.Count >= 10)
                    {
                        int actionID = (int)rstBag.MessageData[2];
                        bool isActionIDFound;
                        lock (s_actionLock)
                        {
                            isActionIDFound = s_actionIDSet.Contains(actionID);
                        }
                        if (isActionIDFound)
                        {
                            var extendParam = rstBag.MessageData[7] as byte[]; // 该扩展参数包括用户自定义的信息和一个整数作为动作事务号
                            if (extendParam != null && extendParam.Length >= 4)
                            {
                                // For example, a 6-byte extension gives numIndex 2, so bytes 2..5
                                // are read as the order number and bytes 0..1 are the user part.
                                var numIndex = extendParam.Length - 4;
                                int actionOrderID = ParseUtility.ReadInt32(extendParam, ref numIndex);

                                ActionNotifyInfo actionNotifyInfo;
                                bool isInfoFound;
                                lock (s_actionLock)
                                {
                                    isInfoFound = actionNotifyInfoDicByActionOrderID.TryGetValue(actionOrderID, out actionNotifyInfo);
                                }
                                if (isInfoFound)
                                {
                                    var actionExtendParam = actionNotifyInfo.ExtendParam;

                                    // The user part must match the stored bytes in both length and
                                    // content, and any difference returns without removing the
                                    // entry, so the request stays pending.
                                    if (actionExtendParam.Length == extendParam.Length - 4)
                                    {
                                        // 判断扩展数据部分是否完全相等，如果不完全相等则认为事务号碰撞到相同的事务号，应当重新生成事务号
                                        for (int i = actionExtendParam.Length - 1; i >= 0; i--)
                                        {
                                            if (actionExtendParam[i] != extendParam[i])
                                            {
                                                return;
                                            }
                                        }

                                        bool isLockTaken = false;

                                        try
                                        {
                                            Monitor.Enter(s_actionLock, ref isLockTaken);

                                            // If another thread has already removed the entry this
                                            // returns early, so each callback fires at most once.
                                            if (!actionNotifyInfoDicByActionOrderID.Remove(actionOrderID))
                                            {
                                                return;
                                            }
                                            // Once the last pending request for this communication
                                            // is gone, the table entry and the subscription are
                                            // both dropped, and the next tracked send adds them
                                            // again.
                                            if (actionNotifyInfoDicByActionOrderID.Count == 0)
                                            {
                                                s_actionNotifyInfoDic.Remove(communication);
                                                communication.MessageBagReceived -= new EventHandler<MessageBagEventArgs>(communication_MessageBagReceived);
                                            }
                                        }
                                        finally
                                        {
                                            if (isLockTaken)
                                            {
                                                Monitor.Exit(s_actionLock);
                                            }
                                        }

                                        // The callback runs outside s_actionLock, so other threads
                                        // can update the tables while it runs. Its exceptions are
                                        // caught and logged, and so are any thrown while reading
                                        // the data items.
                                        try
                                        {
                                            if (actionNotifyInfo.ResultBagCallback != null)
                                            {
                                                ActionResultInfo actionResultInfo = new ActionResultInfo();
                                                // Indexes 0, 1, 2, 10 and 11 are cast to int, int,
                                                // int, DateTime and DateTime, and a wrong type
                                                // throws into the catch below. Index 9 becomes null
                                                // if it is not a byte array.
                                                actionResultInfo.IsActionOK = (int)rstBag.MessageData[0] == (int)(ExecuteFlagEnum.EXECUTE_ACTION_OK);
                                                actionResultInfo.DeviceID = (int)rstBag.MessageData[1];
                                                actionResultInfo.ActionID = (int)rstBag.MessageData[2];
                                                actionResultInfo.ActionResultData = rstBag.MessageData[9] as byte[];
                                                actionResultInfo.ActionStartTime = (DateTime)rstBag.MessageData[10];
                                                actionResultInfo.ActionEndTime = (DateTime)rstBag.MessageData[11];

                                                actionNotifyInfo.ResultBagCallback(communication, actionResultInfo, rstBag, actionNotifyInfo.SendMsgBag);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            TestHelper.OutputMsg(string.Format("通知动作执行结果异常, 异常信息: {0}", ex.Message), true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a value from 1 through Int32.MaxValue - 1, so it never gives 0 or the -1 that
        /// means "not tracked". For example, from 2147483646 the increment reaches Int32.MaxValue
        /// and is reset to 1.
        /// </summary>
        private static int GetAvailableActionOrderID()
        {
            int actionOrderID;

            bool isLockTaken = false;

            try
            {
                Monitor.Enter(s_actionOrderLock, ref isLockTaken);

                ++s_actionOrderID;

                if (s_actionOrderID >= Int32.MaxValue)
                {
                    s_actionOrderID = 1;
                }

                actionOrderID = s_actionOrderID;
            }
            finally
            {
                if (isLockTaken)
                {
                    Monitor.Exit(s_actionOrderLock);
                }
            }

            return actionOrderID;
        }

        #endregion




    }
}
