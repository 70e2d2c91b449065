/*
 * Holds one server's connection settings, login state flags and handles as plain mutable fields,
 * with properties that read and write those same fields. UiServerInfo keeps its ServerNO fixed
 * after construction, and every instance shares the static ms_ServerList.
 * UiServerSupplementaryInfo carries a single count with no logic.
 */
using System;
using System.Collections.Generic;
using WelneTro.UiObject;

namespace WelneTro.UiMessage
{
    public class UiServerSupplementaryInfo
    {
        public int m_OnLoginGetChildObjectCount;
    }

    public class UiServerInfo
    {
        /// <summary>
        /// Static, so one list is shared by all instances; nothing shown here assigns it.
        /// </summary>
        public static IList<UiServerInfo> ms_ServerList;
        public string m_strName;
        public string m_strIPAddr;
        public int m_nPort;
        public string m_strOperatorName;
        public string m_strPassword;
        protected WelneTro.UiMessage.UiServerTcpCommunication m_hServer;
        protected IntPtr m_hOpenEvent;
        protected IntPtr m_hCloseEvent;
        public bool m_bExit;
        public bool m_bHasLogin;
        public bool m_bLogining;
        public bool m_bConnected;
        public int m_nType;
        public bool m_bNeedGetDeviceInfo;
        public bool m_bIsSysOperatorGroup;

        /// <summary>
        /// Auto-property with its own storage, separate from the m_hServer field.
        /// </summary>
        public WelneTro.UiMessage.UiServerTcpCommunication MainCommunication { get; set; }

        public int OperatorId { get; set; }

        public bool IsSysOperatorGroup
        {
            get
            {
                return m_bIsSysOperatorGroup;
            }
            set
            {
                // The comparison only skips a redundant write; the outcome is the same as a direct
                // assignment.
                if (m_bIsSysOperatorGroup != value)
                {
                    m_bIsSysOperatorGroup = value;
                }
            }
        }

        /// <summary>
        /// Wraps m_strIPAddr, so writes through either the field or this property are seen by both;
        /// ServerName and ServerPort work the same way.
        /// </summary>
        public String ServerAddress
        {
            get
            {
                return m_strIPAddr;
            }
            set
            {
                m_strIPAddr = value;
            }
        }

        public String ServerName
        {
            get
            {
                return m_strName;
            }
            set
            {
                m_strName = value;
            }
        }

        public Int32 ServerPort
        {
            get
            {
                return m_nPort;
            }
            set
            {
                m_nPort = value;
            }
        }

        /// <summary>
        /// Set only by the constructors, so it cannot change after creation.
        /// </summary>
        public UiServerNO ServerNO
        {
            get;
            private set; 
        }

        public UiServerInfo(UiServerNO serverNO)
        {
            ServerNO = serverNO;
        }
        /// <summary>
        /// Parameterless construction uses UiServerNO.Empty as the server number.
        /// </summary>
        public UiServerInfo(): this(UiServerNO.Empty)
        {
  
        }
      }
    }
