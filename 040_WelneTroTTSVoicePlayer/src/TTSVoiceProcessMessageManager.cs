/*
 * Runs a text-to-speech play queue driven by isolation messages: 0x50001 queues a text, 0x50002
 * cancels one by key, 0x50003 sets speech parameters and 0x50004 lists languages. Queued entries
 * sit in two level-sorted tables of key-to-entry buckets that share the same TTSVoiceInfo objects.
 * The first is a one-shot priority table, so a new entry is heard once ahead of the rotation. The
 * second is a rotation table, walked from the highest level down by a saved cursor. A background
 * thread started by the constructor takes one entry per pass, speaks it on the WPF dispatcher,
 * reports 0x60001 and drops the entry from rotation once its count runs out. Each table has its
 * own lock, and no method holds both at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTro.BaseProcessIsolationMessage;
using WelneTro.BaseProcessIsolationManage;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace WelneTro.TTSVoicePlayer
{
    public class TTSVoiceProcessMessageManager : BaseProcessMessageManage
    {

        /// <summary>
        /// One queued text. The same instance is referenced from both tables, so a play from either
        /// table decrements the same PlayCount.
        /// </summary>
        public class TTSVoiceInfo
        {

            public TTSVoiceInfo()
            {
                Key = "";
                Level = 0;
                Content = "";
                PlayCount = 0;
            }

            /// <summary>
            /// Identifies the entry within its level bucket; uniqueness is only checked per level,
            /// so one key can sit in two levels.
            /// </summary>
            public string Key
            {
                get;
                set;
            }

            /// <summary>
            /// Bucket key in both sorted tables; larger values play first because the loops read
            /// from the end of the ascending order.
            /// </summary>
            public int Level
            {
                get;
                set;
            }

            public string Content
            {
                get;
                set;
            }

            /// <summary>
            /// Plays remaining. Speak decrements only positive values and drops the entry once it
            /// is 0. So 0 means one play, and 3 means three plays in total counting the priority
            /// one. A negative value repeats until 0x50002 cancels it.
            /// </summary>
            public int PlayCount
            {
                get;
                set;
            }

            /// <summary>
            /// Reply channel from the 0x50001 request, reused for every 0x60001 play report.
            /// </summary>
            public Action<ProcessMessageBag> PlayEndAction
            {
                get;
                set;
            }
        }


        public TTSVoiceProcessMessageManager()
            : base()
        {
            // The local is unused; reading TTSVoice.Single here makes sure it is accessed before
            // the loop thread starts.
            TTSVoice instance = TTSVoice.Single;
            Thread thread = new Thread(new ThreadStart(Startup));
            // Background, so the endless loop does not keep the process alive.
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.Highest;
            thread.Start();
        }
        /// <summary>
        /// One-shot table: Process50001 adds each new entry here and Startup removes it on its
        /// first play.
        /// </summary>
        SortedDictionary<int, Dictionary<string, TTSVoiceInfo>> m_PriorityPlayList = new SortedDictionary<int, Dictionary<string, TTSVoiceInfo>>();
        readonly object m_PriorityPlayListLock = new object();

        /// <summary>
        /// Rotation table: entries stay until Speak uses up their count or 0x50002 removes them;
        /// emptied level buckets are left in place and skipped.
        /// </summary>
        SortedDictionary<int, Dictionary<string, TTSVoiceInfo>> m_PlayList = new SortedDictionary<int, Dictionary<string, TTSVoiceInfo>>();
        readonly object m_PlayListLock = new object();

        /// <summary>
        /// Endless playback loop that handles one entry per pass, then pauses 50 ms. The rotation
        /// cursor lives in these locals and is passed by ref, so GetNextTTSVoiceInfo resumes where
        /// it stopped.
        /// </summary>
        private void Startup()
        {
            int nextLevelIndex = 0;
            int nextKeyIndex = 0;
            bool isFirst = true;
            while (true)
            {
                try
                {
                    bool isPirority = false;

                    TTSVoiceInfo info = null;
                    lock (m_PriorityPlayListLock)
                    {
                        if (m_PriorityPlayList.Count > 0)
                        {
                            // Walks levels from highest to lowest and takes the first entry of the
                            // first non-empty bucket, removing it so it plays only once from here.
                            for (int i = m_PriorityPlayList.Count - 1; i >= 0; i--)
                            {
                                KeyValuePair<int, Dictionary<string, TTSVoiceInfo>> item = m_PriorityPlayList.ElementAt(i);
                                if (item.Value.Count > 0)
                                {
                                    KeyValuePair<string, TTSVoiceInfo> valuePair = item.Value.ElementAt(0);
                                    info = valuePair.Value;
                                    isPirority = true;
                                    item.Value.Remove(valuePair.Key);
                                    break;
                                }
                            }
                        }
                    }
                    // The priority lock is already released, so new requests can be queued while
                    // speech runs.
                    if (isPirority && info != null)
                    { Speak(info); }
                    else
                    {
                        info = GetNextTTSVoiceInfo(ref nextLevelIndex, ref nextKeyIndex, isFirst);
                        // Only the very first rotation call starts at the top; later restarts come
                        // from GetNextTTSVoiceInfo itself when the cursor leaves the table.
                        if (isFirst == true)
                        { isFirst = false; }
                        if (info != null)
                        {
                            Speak(info);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and the loop carries on with the next pass.
                    TestHelper.OutputMsg("TTS播放语音处理出错，原因：" + ex.Message, true);
                }
                Thread.Sleep(50);
            }
        }

        private void Speak(TTSVoiceInfo info)
        {
            if (info != null)
            {
                if (info.PlayCount > 0)
                {
                    info.PlayCount--;
                }
                // Invoke is synchronous, so the loop waits here until the dispatcher has run
                // TTSVoice.Speak.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    TTSVoice.Single.Speak(info.Content);
                }));

                // The 0x60001 report carrying the key is sent after every play, not only the last
                // one. It is sent on the thread pool without holding up the loop.
                if (info.PlayEndAction != null)
                {
                    ProcessMessageBag msg = new ProcessMessageBag(0x60001);
                    msg.MessageData.Add(info.Key);
                    System.Threading.Tasks.Task.Run(() => info.PlayEndAction(msg));
                }

                // Reached after the last counted play; a negative count never gets here. The entry
                // may already be gone after 0x50002, hence the existence checks.
                if (info.PlayCount == 0)
                {
                    lock (m_PlayListLock)
                    {
                        Dictionary<string, TTSVoiceInfo> dic = null;
                        if (m_PlayList.TryGetValue(info.Level, out dic) && dic.ContainsKey(info.Key))
                        {
                            dic.Remove(info.Key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the rotation entry at the cursor and advances it, moving down a level when a
        /// bucket is used up. Example with levels 1:{a,b} and 5:{c}: the first call returns c and
        /// sets the key index to 1. The next finds level 5 used up and recurses into level 1,
        /// giving a, then b. The following call steps below level 0 and returns null. The call
        /// after that sees the index out of range and restarts with c, so each round ends with one
        /// idle pass.
        /// </summary>
        TTSVoiceInfo GetNextTTSVoiceInfo(ref int nextLevelIndex, ref int nextKeyIndex, bool isFirst)
        {
            lock (m_PlayListLock)
            {
                if (m_PlayList.Count > 0)
                {
                    if (isFirst)
                    {
                        // Start at the highest level, with the key index already past the entry
                        // being returned.
                        KeyValuePair<int, Dictionary<string, TTSVoiceInfo>> item = m_PlayList.ElementAt(m_PlayList.Count - 1);
                        nextLevelIndex = m_PlayList.Count - 1;
                        nextKeyIndex = 1;
                        if (item.Value.Count > 0)
                        {
                            KeyValuePair<string, TTSVoiceInfo> valuePair = item.Value.First();
                            return valuePair.Value;
                        }
                        else
                        {
                            nextLevelIndex--;
                            nextKeyIndex = 0;
                            if (m_PlayList.Count > nextLevelIndex && nextLevelIndex >= 0)
                            {
                                // Recursive calls re-enter the lock already held, which Monitor
                                // allows.
                                return GetNextTTSVoiceInfo(ref nextLevelIndex, ref nextKeyIndex, false);
                            }
                        }
                    }
                    else
                    {
                        // An index out of range, either -1 after the lowest level or left over
                        // after levels were removed, leads to a restart from the top through the
                        // isFirst branch.
                        if (m_PlayList.Count > nextLevelIndex && nextLevelIndex >= 0)
                        {
                            KeyValuePair<int, Dictionary<string, TTSVoiceInfo>> item = m_PlayList.ElementAt(nextLevelIndex);
                            if (item.Value.Count > nextKeyIndex)
                            {
                                TTSVoiceInfo result = item.Value.ElementAt(nextKeyIndex).Value;
                                nextKeyIndex++;
                                return result;
                            }
                            else
                            {
                                nextLevelIndex--;
                                nextKeyIndex = 0;
                                // When this steps below level 0 there is no recursion and the
                                // method returns null, ending the round.
                                if (m_PlayList.Count > nextLevelIndex && nextLevelIndex >= 0)
                                {
                                    return GetNextTTSVoiceInfo(ref nextLevelIndex, ref nextKeyIndex, isFirst);
                                }
                            }
                        }
                        else
                        {
                            return GetNextTTSVoiceInfo(ref nextLevelIndex, ref nextKeyIndex, true);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Logs the command id in hex and dispatches it; unknown ids are ignored and get no reply.
        /// </summary>
        public override void ProcessMessage(ProcessMessageBag receiveMsg, Action<ProcessMessageBag> action)
        {
            TestHelper.OutputMsg("接收到命令：" + receiveMsg.CmdID.ToString("X"), true);
            switch (receiveMsg.CmdID)
            {
                case 0x50001:
                    {
                        Process50001(receiveMsg, action);
                    }
                    break;
                case 0x50002:
                    {
                        Process50002(receiveMsg, action);
                    }
                    break;
                case 0x50003:
                    {
                        Process50003(receiveMsg, action);
                    }
                    break;
                case 0x50004:
                    {
                        Process50004(receiveMsg, action);
                    }
                    break;
            }
        }

        /// <summary>
        /// Queues a text from data [key string, level int, content string, play count int]; the
        /// unboxing casts need exactly those boxed types. No reply is sent here; the action is kept
        /// for the later 0x60001 reports.
        /// </summary>
        void Process50001(ProcessMessageBag receiveMsg, Action<ProcessMessageBag> action)
        {
            if (receiveMsg != null && receiveMsg.MessageData.Count > 3)
            {
                TTSVoiceInfo info = new TTSVoiceInfo();
                info.Key = (string)receiveMsg.MessageData[0];
                info.Level = (int)receiveMsg.MessageData[1];
                info.Content = (string)receiveMsg.MessageData[2];
                info.PlayCount = (int)receiveMsg.MessageData[3];
                info.PlayEndAction = action;
                bool isNormalOperation = false;
                Dictionary<string, TTSVoiceInfo> dic;
                lock (m_PlayListLock)
                {
                    if (!m_PlayList.TryGetValue(info.Level, out dic))
                    {
                        dic = new Dictionary<string, TTSVoiceInfo>();
                        m_PlayList.Add(info.Level, dic);
                    }

                    // A key already present in this level is ignored, so a repeated request
                    // neither resets the count nor replays the text.
                    if (dic != null && !dic.ContainsKey(info.Key))
                    {
                        dic.Add(info.Key, info);
                        isNormalOperation = true;
                    }
                }
                // Only a newly added entry gets its one-shot priority play.
                if (isNormalOperation)
                {
                    lock (m_PriorityPlayListLock)
                    {
                        if (!m_PriorityPlayList.TryGetValue(info.Level, out dic))
                        {
                            dic = new Dictionary<string, TTSVoiceInfo>();
                            m_PriorityPlayList.Add(info.Level, dic);
                        }
                        if (dic != null && !dic.ContainsKey(info.Key))
                        {
                            dic.Add(info.Key, info);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels a key by removing it from the first level bucket holding it in each table. An
        /// entry already taken by the loop still finishes playing.
        /// </summary>
        void Process50002(ProcessMessageBag receiveMsg, Action<ProcessMessageBag> action)
        {
            bool isNormalOperation = false;
            if (receiveMsg != null && receiveMsg.MessageData.Count > 0)
            {
                string key = (string)receiveMsg.MessageData[0];
                lock (m_PriorityPlayListLock)
                {
                    foreach (KeyValuePair<int, Dictionary<string, TTSVoiceInfo>> item in m_PriorityPlayList)
                    {
                        if (item.Value.ContainsKey(key))
                        {
                            item.Value.Remove(key);
                            break;
                        }
                    }
                }
                lock (m_PlayListLock)
                {
                    foreach (KeyValuePair<int, Dictionary<string, TTSVoiceInfo>> item in m_PlayList)
                    {
                        if (item.Value.ContainsKey(key))
                        {
                            item.Value.Remove(key);
                            break;
                        }
                    }
                }

                // The 0x60002 reply is true whenever a key was supplied, whether or not it was
                // found, and false for a null or empty message.
                isNormalOperation = true;
            }
            
            
            {
                ProcessMessageBag reply = new ProcessMessageBag(0x60002);
                reply.MessageData.Add(isNormalOperation);
                action(reply);
            }
        }

        /// <summary>
        /// Passes [index int, volume int] to SetTTSParameters and replies 0x60003 with its result,
        /// or with false when fewer than two items arrive.
        /// </summary>
        void Process50003(ProcessMessageBag receiveMsg, Action<ProcessMessageBag> action)
        {
            bool isNormalOperation = false;
            if (receiveMsg != null && receiveMsg.MessageData.Count > 1)
            {
                int index = (int)receiveMsg.MessageData[0];
                int volume = (int)receiveMsg.MessageData[1];
                isNormalOperation = TTSVoice.Single.SetTTSParameters(index, volume); 
            }
            ProcessMessageBag reply = new ProcessMessageBag(0x60003);
            reply.MessageData.Add(isNormalOperation);
            action(reply);
        }

        /// <summary>
        /// Replies 0x60004 with one string item per language; the incoming message data is not
        /// read.
        /// </summary>
        void Process50004(ProcessMessageBag receiveMsg, Action<ProcessMessageBag> action)
        {
            List<string> list = TTSVoice.Single.GetLanguageList();
            ProcessMessageBag msg = new ProcessMessageBag(0x60004);
            foreach (string item in list)
            {
                msg.MessageData.Add(item);
            }
            action(msg);
        }
    }
}
