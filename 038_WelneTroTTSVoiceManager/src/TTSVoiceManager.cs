/*
 * Manages text-to-speech playback by sending messages through the inherited messaging base and
 * tracking every requested item in a dictionary keyed by Key. The constructor loads settings from
 * TTSSetting.xml and then passes the base class the path of a player executable in the application
 * folder and a port. Speak stores an item and sends it; each matching notice handled in
 * ReceivedMessage uses up one play, and the item is removed once its count reaches zero, which
 * fires its PlayEndAction. When RestartProgramSuccess runs, it resends the language and rate and
 * then every item still stored. All access to the dictionary goes through one lock, and the single
 * instance is created lazily under a separate lock.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using System.Collections.Generic;
using WelneTro.BaseProcessIsolationManage;
using WelneTro.BaseProcessIsolationMessage;
using WelneTro.Services;
namespace WelneTro.TTSVoiceManager
{
    /// <summary>
    /// TTS放音管理器
    /// </summary>
    public class TTSVoiceManager : BaseWorkStationMessageManage
    {
        private readonly static object m_SingleInitLock = new object();
        private static int s_ListenPort = 13200;
        private static TTSVoiceManager m_Single = null;
        private TTSVoiceManager()
        {
            //加载TTS设置参数
            this.LoadTTSSettingParameters();

            // Settings load before Init, so the fields already hold the file's language and rate
            // when RestartProgramSuccess later replays them, rather than the field defaults.
            base.Init(AppDomain.CurrentDomain.BaseDirectory + "WelneTro.TTSVoicePlayer.exe", s_ListenPort, 3);
        }
        /// <summary>
        /// 当进程重启成功后
        /// </summary>
        public override void RestartProgramSuccess()
        {
            // Without a WPF Application object, nothing is resent at all.
            if (Application.Current != null)
            {
                // Parameters go out before the voice items so the items are queued after the
                // language and rate message.
                SetTTSParameters(m_LanguageIndex, m_TTSRate);
                lock (m_TTSVoiceInfoListLock)
                {
                    // Items are resent with their current PlayCount, so only the remaining plays
                    // are requested: an item that started at 3 and has had one notice goes out
                    // with 2. The lock is held during sending, so Speak and DeleteSpeak wait until
                    // the replay ends.
                    foreach (var tts in m_TTSVoiceInfoList)
                    {
                        SendTTSVoice(tts.Value);
                    }
                }
            }
        }
        /// <summary>
        /// 处理收到的消息
        /// </summary>
        /// <param name="bag"></param>
        public override void ReceivedMessage(ProcessMessageBag bag)
        {
            if (bag != null)
            {
                if (bag.MessageData.Count > 0)
                {
                    // Messages with any other command ID, or with no data, are ignored.
                    if (bag.Head.CmdID == 393217)
                    {
                        // The first data item must be a string key, or the cast throws.
                        string key = (string)bag.MessageData[0];
                        TTSVoiceInfo info = null;
                        bool bRemove = false;
                        lock (m_TTSVoiceInfoListLock)
                        {
                            // An unknown key, such as one already removed by DeleteSpeak, does
                            // nothing and fires no callback.
                            if (!m_TTSVoiceInfoList.TryGetValue(key, out info))
                            {
                                info = null;
                            }
                            else
                            {
                                // Example: PlayCount 2 becomes 1 on the first notice and the item
                                // stays; the second notice makes it 0, removes it and fires the
                                // callback. An item stored with PlayCount 0 is removed on its
                                // first notice, while a negative count is never decremented, never
                                // reaches 0, and stays until DeleteSpeak.
                                if (info.PlayCount > 0)
                                {
                                    info.PlayCount -= 1;
                                }
                                if (info.PlayCount == 0)
                                {
                                    m_TTSVoiceInfoList.Remove(key);
                                    bRemove = true;
                                }

                            }
                        }
                        // The callback runs outside the lock so a callback that calls Speak or
                        // DeleteSpeak cannot block on the list lock; running it on the thread pool keeps this
                        // receive path from waiting on it.
                        if (bRemove)
                        {
                            //如果放音播放完成回调不为空，则回调
                            if (info.PlayEndAction != null)
                            {
                                // The callback receives the key of the finished item.
                                System.Threading.Tasks.Task.Run(() => info.PlayEndAction(key));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 是否使用随机端口
        /// </summary>
        public override bool IsRandomPort
        {
            get
            {
                return m_IsRandomPort;
            }
            set
            {
                m_IsRandomPort = value;
            }
        }
        /// <summary>
        /// 生成TTS放音对象
        /// </summary>
        /// <param name="info"></param>
        public void Speak(TTSVoiceInfo info)
        {
            // Empty or null content is dropped before anything is stored or sent.
            if (info == null || string.IsNullOrEmpty(info.Content))
            {
                return;
            }

            lock (m_TTSVoiceInfoListLock)
            {
                // With a duplicate key, the first stored object stays in the dictionary, but the
                // new info is still sent below, and notices count down the stored object's
                // PlayCount.
                if (!m_TTSVoiceInfoList.ContainsKey(info.Key))
                {
                    m_TTSVoiceInfoList.Add(info.Key, info);
                }
            }

            if (m_IsInit)
            {
                //发送TTS放音指令
                SendTTSVoice(info);
            }
        }
        /// <summary>
        /// 将指定的任务删除
        /// </summary>
        /// <param name="key"></param>
        public void DeleteSpeak(string key)
        {
            // Removing locally first means a later notice for this key finds nothing, so
            // PlayEndAction is not called for a deleted item.
            lock (m_TTSVoiceInfoListLock)
            {
                if (m_TTSVoiceInfoList.ContainsKey(key))
                {
                    m_TTSVoiceInfoList.Remove(key);
                }
            }
            // The delete message is sent even if the key was not stored locally.
            ProcessMessageBag bag = new ProcessMessageBag(327682);
            bag.MessageData.Add((object)key);
            // The reply only affects logging: success requires a reply whose first data item is
            // true, and a missing reply or empty data is logged as failure.
            this.SendMessage(bag, (rndMsg) =>
            {
                if (rndMsg != null)
                {
                    if (rndMsg.MessageData.Count > 0)
                    {
                        bool bResult = (bool)rndMsg.MessageData[0];
                        if (bResult)
                        {
                            TestHelper.OutputMsg("删除TTS放音数据成功", true);
                        }
                        else
                        {
                            TestHelper.OutputMsg("删除TTS放音数据失败", true);
                        }
                    }
                    else
                    {
                        TestHelper.OutputMsg("删除TTS放音数据失败", true);
                    }
                }
                else
                {
                    TestHelper.OutputMsg("删除TTS放音数据失败", true);
                }
            });
        }
        /// <summary>
        /// 设置TTS参数
        /// </summary>
        /// <param name="languageIndex"></param>
        /// <param name="speakRate"></param>
        public void SetTTSParameters(int languageIndex, int speakRate)
        {
            ProcessMessageBag bag = new ProcessMessageBag(327683);
            bag.MessageData.Add((object)languageIndex);
            bag.MessageData.Add((object)speakRate);
            // The fields change before the send and regardless of the reply, so
            // RestartProgramSuccess replays the last requested values even if the reply reported
            // failure.
            this.m_LanguageIndex = languageIndex;
            this.m_TTSRate = speakRate;
            this.SendMessage(bag, (rndMsg) =>
            {
                if (rndMsg != null)
                {
                    if (rndMsg.MessageData.Count > 0)
                    {
                        bool bResult = (bool)rndMsg.MessageData[0];
                        if (bResult)
                        {
                            TestHelper.OutputMsg("设置TTS参数成功", true);
                        }
                        else
                        {
                            TestHelper.OutputMsg("设置TTS参数失败", true);
                        }
                    }
                    else
                    {
                        TestHelper.OutputMsg("设置TTS参数失败", true);
                    }
                }
                else
                {
                    TestHelper.OutputMsg("设置TTS参数失败", true);
                }
            });
        }
        /// <summary>
        /// 获取当前运行平台支持的发音列表
        /// </summary>
        public void GetLanguageList(Action<List<string>> action)
        {
            ProcessMessageBag bag = new ProcessMessageBag(327684);
            this.SendMessage(bag, (rndMsg) =>
            {
                // With a null action the reply is discarded.
                if (action != null)
                {
                    List<string> lst = new List<string>();
                    // A missing or empty reply still calls the action, with an empty list.
                    if (rndMsg != null)
                    {
                        if (rndMsg.MessageData.Count > 0)
                        {
                            for (int i = 0; i < rndMsg.MessageData.Count; i++)
                            {
                                // Every data item in the reply is cast to string.
                                lst.Add((string)rndMsg.MessageData[i]);
                            }
                        }
                    }
                    action(lst);
                }
            });
        }
        /// <summary>
        /// Data order is Key, Level, Content, PlayCount. A null reply callback means nothing is
        /// done with any answer.
        /// </summary>
        private void SendTTSVoice(TTSVoiceInfo info)
        {
            //构造消息包
            ProcessMessageBag bag = new ProcessMessageBag(327681);
            bag.MessageData.Add((object)info.Key);
            bag.MessageData.Add((object)info.Level);
            bag.MessageData.Add((object)info.Content);
            bag.MessageData.Add((object)info.PlayCount);

            this.SendMessage(bag, null);
        }
        /// <summary>
        /// 加载TTS设置参数
        /// </summary>
        private void LoadTTSSettingParameters()
        {
            string filepath = Path.Combine(UiServices.Path.ConfigPath, "TTSSetting.xml");
            // With no file, every field keeps its initializer value.
            if (File.Exists(filepath))
            {
                try
                {
                    XElement root = XElement.Load(filepath);
                    if (root != null)
                    {
                        XElement element = root.Element(XName.Get("LanguageIndex"));
                        if (element != null)
                        {
                            int iResult = 0;
                            // TryParse overwrites iResult either way, so its starting value has no
                            // effect; on a parse failure the field keeps its default, e.g. a Rate
                            // of "fast" leaves m_TTSRate at 3.
                            if (int.TryParse(element.Value, out iResult))
                            {
                                m_LanguageIndex = iResult;
                            }
                        }
                        element = root.Element(XName.Get("Rate"));
                        if (element != null)
                        {
                            int iResult = 1;
                            if (int.TryParse(element.Value, out iResult))
                            {
                                m_TTSRate = iResult;
                            }
                        }
                        element = root.Element(XName.Get("PauseTypeIndex"));
                        if (element != null)
                        {
                            int iResult = 0;
                            if (int.TryParse(element.Value, out iResult))
                            {
                                m_PauseTypeIndex = iResult;
                            }
                        }
                        element = root.Element(XName.Get("PauseTime"));
                        if (element != null)
                        {
                            int iResult = 0;
                            if (int.TryParse(element.Value, out iResult))
                            {
                                m_PauseTime = iResult;
                            }
                        }
                        element = root.Element(XName.Get("PauseChar"));
                        if (element != null)
                        {
                            // PauseChar is taken as raw text, with no parsing.
                            m_PauseChar = element.Value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A load or parse error is only logged; the constructor continues and still
                    // calls Init.
                    TestHelper.OutputMsg("加载TTS设置参数出错，原因：" + ex.Message, true);
                }
            }
        }

        #region 属性
        /// <summary>
        /// 放音语言索引
        /// </summary>
        public int LanguageIndex
        {
            get
            {
                return m_LanguageIndex;
            }
            // Setting this sends nothing; the new value reaches the player when
            // RestartProgramSuccess replays it.
            set { m_LanguageIndex = value; }
        }
        /// <summary>
        /// 发音速率
        /// </summary>
        public int TTSRate
        {
            get
            {
                return m_TTSRate;
            }
            set
            {
                m_TTSRate = value;
            }
        }
        public string PauseChar
        {
            get
            {
                return m_PauseChar;
            }
            set
            {
                m_PauseChar = value;
            }
        }
        /// <summary>
        /// 停顿时间
        /// </summary>
        public int PauseTime
        {
            get
            {
                return m_PauseTime;
            }
            set
            {
                m_PauseTime = value;
            }
        }
        /// <summary>
        /// 停顿类型
        /// </summary>
        public int PauseTypeIndex
        {
            get
            {
                return m_PauseTypeIndex;
            }
            set
            {
                m_PauseTypeIndex = value;
            }
        }
        /// <summary>
        /// 单例
        /// </summary>
        public static TTSVoiceManager Single
        {
            get
            {
                // The lock makes concurrent first calls create one instance, and the whole
                // constructor, including the settings load and Init, runs while the lock is held.
                lock (m_SingleInitLock)
                {
                    if (m_Single == null)
                    {
                        m_Single = new TTSVoiceManager();
                    }
                }
                return m_Single;
            }
        }
        #endregion

        #region 私有变量
        /// <summary>
        /// Holds each item from Speak until its count reaches zero or DeleteSpeak removes it; read
        /// and written only under m_TTSVoiceInfoListLock.
        /// </summary>
        private Dictionary<string, TTSVoiceInfo> m_TTSVoiceInfoList = new Dictionary<string, TTSVoiceInfo>();
        private readonly object m_TTSVoiceInfoListLock = new object();
        private bool m_IsInit = true;
        //放音语言索引
        private int m_LanguageIndex = 0;
        //发音速率
        private int m_TTSRate = 3;
        //停顿字符
        private string m_PauseChar = "";
        //停顿时间
        private int m_PauseTime = 400;
        //停顿类型
        private int m_PauseTypeIndex = 0;

        /// <summary>
        /// Starts true; the override above only stores and returns this value.
        /// </summary>
        private bool m_IsRandomPort = true;
        #endregion
    }
}
