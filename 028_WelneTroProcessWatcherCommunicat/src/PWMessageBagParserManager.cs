/*
 * Maps message IDs to IPWMessageBagParser instances found by reflection in this class's own
 * assembly. The first SingleInstance access builds the instance. Its constructor scans the
 * assembly's types, creates one object for each type implementing IPWMessageBagParser, and files
 * it under every ID in its PWMessageIDs. TryGetMsgParser then answers lookups from that
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WelneTro.ProcessWatcher.Communication
{
    /// <summary>
    /// 用于统一管理解析消息的类
    /// </summary>
    public class PWMessageBagParserManager
    {
        #region SingleInstance
        private static PWMessageBagParserManager s_pwMessageBagParserManager;

        /// <summary>
        /// Created on the first read; later reads return the same object.
        /// </summary>
        public static PWMessageBagParserManager SingleInstance
        {
            get
            {
                if (s_pwMessageBagParserManager == null)
                {
                    s_pwMessageBagParserManager = new PWMessageBagParserManager();
                }

                return s_pwMessageBagParserManager;
            }
        }
        #endregion SingleInstance

        private Dictionary<int, IPWMessageBagParser> m_pwMessageBagParserDic;

        #region Constructors
        private PWMessageBagParserManager()
        {
            RegisterPWMessageBagParser();
        }
        #endregion

        #region Methods
        private void RegisterPWMessageBagParser()
        {
            m_pwMessageBagParserDic = new Dictionary<int, IPWMessageBagParser>();

            try
            {
                Assembly assembly = GetType().Assembly;
                Type[] assemblyTypeArray = assembly.GetTypes();
                IPWMessageBagParser pwMessageBagParser;

                foreach (Type itemType in assemblyTypeArray)
                {
                    if (itemType.GetInterface("IPWMessageBagParser") != null)
                    {
                        // Activator.CreateInstance needs a public parameterless constructor. A
                        // type without one throws and ends the whole scan in the catch below.
                        pwMessageBagParser = Activator.CreateInstance(itemType) as IPWMessageBagParser;

                        if (pwMessageBagParser.PWMessageIDs != null)
                        {
                            foreach (int id in pwMessageBagParser.PWMessageIDs)
                            {
                                // If two parsers claim the same ID, the one seen first by GetTypes
                                // keeps it, and the later claim is only reported.
                                if (!m_pwMessageBagParserDic.ContainsKey(id))
                                {
                                    m_pwMessageBagParserDic.Add(id, pwMessageBagParser);
                                }
                                else
                                {
                                    TestHelper.OutputMsg(string.Format("此消息解析器(0x{0:X})己注册过!", id), true);
                                }
                            }
                        }
                        else
                        {
                            TestHelper.OutputMsg(string.Format("消息解析器({0})没有实现PWMessageIDs属性!", pwMessageBagParser), true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the scan. Parsers added before it stay registered, while
                // those not yet reached are absent, so lookups for their IDs return false.
                TestHelper.OutputMsg(string.Format("注册消息解析器失败, 原因: {0}", ex.Message), true);
            }
        }

        public Boolean TryGetMsgParser(int pwMessageID, out IPWMessageBagParser iPWMessageBagParser)
        {
            // Returns false with a null parser when no entry exists for the ID.
            iPWMessageBagParser = null;
            Boolean result = false;

            if (m_pwMessageBagParserDic != null)
            {
                result = m_pwMessageBagParserDic.TryGetValue(pwMessageID, out iPWMessageBagParser);
            }

            return result;
        }
        #endregion
    }
}
