/*
 * Wraps a UiAlarm for display in an alarm list and raises PropertyChanged so WPF bindings refresh.
 * Most alarm fields are read-only forwarders that return the wrapped alarm's value, or a default
 * while no alarm is set: 0, an empty string, null, or -1 for Status. Level, Operator and Status
 * write through to the alarm. Source name, server address, node number, address, clear time and
 * confirming operator are stored in the wrapper itself, and only some of their setters raise
 * notices. Replacing the alarm triggers a refresh of every binding through the empty-name notice.
 */
using System;
using System.ComponentModel;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiObject;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// 报警对象，包装底层的报警对象，实现报警列表显示的额外属性
    /// </summary>
    public class UiAlarmObject : INotifyPropertyChanged
    {
        /// <summary>
        /// The wrapped alarm stays null until the first non-null assignment to Alarm, and every
        /// forwarding getter below checks it before reading.
        /// </summary>
        private UiAlarm m_alarm = null;

        /// <summary>
        /// 底层的报警对象
        /// </summary>
        public UiAlarm Alarm
        {
            get
            {
                return m_alarm;
            }
            set
            {
                // Null is ignored, so once an alarm is set the wrapper never goes back to null.
                // Assigning the same reference raises no notice. "Alarm" is raised, then an empty
                // name so bindings to forwarded properties such as ID or Desc refresh as well.
                if (value != null && value != m_alarm)

                {
                    m_alarm = value;

                    OnPropertyChanged("Alarm");
                    OnPropertyChanged(string.Empty);
                }
            }
        }

        //报警问题源路径
        private string alarmSourceName = string.Empty;

        /// <summary>
        /// 服务器信息。在Alarm里
        /// </summary>
        public UiServerNO ServerNO
        {
            get
            {
                // With no alarm this returns UiServerNO.Empty rather than null. The property
                // raises no notice of its own, so bindings to it refresh only through the
                // empty-name notice sent when Alarm is replaced.
                if (Alarm != null)
                {
                    return Alarm.ServerNO;
                }
                return UiServerNO.Empty;
            }
        }
        /// <summary>
        /// 上传到Client端的报警节点ID，
        /// </summary>
        public int TopServerNodeNumber { get; set; }

        /// <summary>
        /// 服务器地址
        /// </summary>
        public string ServerAddress
        {
            // This is a plain auto-property, like TopServerNodeNumber and AlarmAddress. Setting it
            // raises no PropertyChanged, so a view bound before the change keeps showing the old
            // value.
            get;
            set;
        }

        /// <summary>
        /// 报警问题源路径
        /// </summary>
        public string AlarmSourceName
        {
            get
            {
                return alarmSourceName;
            }
            set
            {
                alarmSourceName = value;

                // The notice is raised on every assignment, including one that repeats the current
                // value.
                OnPropertyChanged("AlarmSourceName");
            }
        }

        /// <summary>
        /// 报警源地址
        /// </summary>
        public string AlarmAddress { get; set; }

        #region 与UiAlarm对象保持一致属性



        /// <summary>
        /// ID：对应于某一个特定的告警
        /// </summary>
        public ulong ID 
        {
            get
            {
                // Like the forwarders after it, ID reads through Alarm and falls back to 0 when
                // none is set. Having no notice of their own, these properties refresh only
                // through the empty-name notice in the Alarm setter.
                if (Alarm != null)
                {
                    return Alarm.ID;
                }
                return 0;
            }
            private set
            {
                value=Alarm.ID;

            }
        }

        /// <summary>
        /// 分配的执行元件：用于多告警的屏蔽管理
        /// </summary>
        public int Actuator
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.Actuator;
                }
                return 0;
            }
            private set
            {
                value = Alarm.Actuator;

            }
        }

        

        /// <summary>
        /// 报警类型
        /// </summary>
        public int AlarmClass 
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.AlarmClass;
                }
                return 0;
            }
            private set
            {
                value = Alarm.AlarmClass;

            }
        }


        /// <summary>
        /// 报警内部命令
        /// </summary>
        public int AlarmCondition
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.AlarmCondition;
                }
                return 0;
            }
            private set
            {
                value = Alarm.AlarmCondition;

            }
        }

        /// <summary>
        /// 报警确认类型
        /// </summary>
        public int AlarmConfirmType 
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.AlarmConfirmType;
                }
                return 0;
            }
            private set
            {
                value = Alarm.AlarmConfirmType;

            }
        }

        
        /// <summary>
        /// 报警问题源ID
        /// </summary>
        public int AlarmSource 
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.AlarmSource;
                }
                return 0;
            }
            private set
            {
                value = Alarm.AlarmSource;

            }
        }

        

        /// <summary>
        /// 报警问题源类型
        /// </summary>
        public int AlarmSourceClass 
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.AlarmSourceClass;
                }
                return 0;
            }
            private set
            {
                value = Alarm.AlarmSourceClass;

            }
        }

        /// <summary>
        /// 报警类型设置
        /// </summary>
        public int AlarmTemplate
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.AlarmTemplate;
                }
                return 0;
            }
            private set
            {
                value = Alarm.AlarmTemplate;

            }
        }


        /// <summary>
        /// 区域编号
        /// </summary>
        public int AreaID 
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.AreaID;
                }
                return 0;
            }
            private set
            {
                value = Alarm.AreaID;

            }
        }

        

        /// <summary>
        /// 报警确认描述
        /// </summary>
        public string ConfirmDes 
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.ConfirmDes;
                }
                // The string forwarders fall back to an empty string rather than null, so a bound
                // text field shows blank while no alarm is set.
                return "";
            }
            private set
            {
                value = Alarm.ConfirmDes;

            }
        }

        /// <summary>
        /// 报警记录数据
        /// </summary>
        public Byte[] data 
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.data;
                }
                // Unlike the other forwarders, data falls back to null, so callers reading it with
                // no alarm set must handle null.
                return null;
            }
            private set
            {
                value = Alarm.data;

            }
        }

        /// <summary>
        /// 数据版本号：客户端用以区分是否是更改报警的标志
        /// </summary>
        public int DataVersion 
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.DataVersion;
                }
                return 0;
            }
            private set
            {
                value = Alarm.DataVersion;

            }
        }

        

        /// <summary>
        /// 报警描述
        /// </summary>
        public string Desc 
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.Desc;
                }
                return "";
            }
            private set
            {
                value = Alarm.Desc;

            }
        }

        /// <summary>
        /// 报警级别
        /// </summary>
        public int Level 
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.Level;
                }
                return 0;
            }
            set
            {
                // There is no null check here, unlike in the Operator and Status setters. An alarm
                // must be set before Level is assigned; otherwise the access throws
                // NullReferenceException.
                Alarm.Level = value;
                OnPropertyChanged("Level");
            }
        }

        /// <summary>
        /// 发生时间
        /// </summary>
        public string OccurTime
        {
            get
            {
                if (Alarm != null)
                {
                    // DateTime.ToOADate returns 0 for the default DateTime.MinValue as well as for
                    // the OLE epoch midnight, so an unset occurrence time shows as blank instead
                    // of a year-0001 string.
                    if (Alarm.OccurTime.ToOADate() == 0)
                    {
                        return "";
                    }
                    // HH uses the 24-hour clock, so a 2:05:09 PM time renders its time part as
                    // 14:05:09.
                    return Alarm.OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
                }
                return "";
            }
            private set
            {
                value = Alarm.OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 报警确认操作员ID
        /// </summary>
        public int OperatorID 
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.OperatorID;
                }
                return 0;
            }
            private set
            {
                value = Alarm.OperatorID;

            }
        }

        /// <summary>
        /// 恢复时间
        /// </summary>
        public string m_clearTime = string.Empty;

        /// <summary>
        /// 报警确认操作员
        /// </summary>
        public string m_confirm = string.Empty;

        /// <summary>
        /// 恢复时间
        /// </summary>
        public string ClearTime
        {
            get
            {
                return m_clearTime;
            }
            set
            {
                // m_clearTime is a public field, so writing it directly skips this notice. Assign
                // through ClearTime for bound views to update.
                m_clearTime = value;
                OnPropertyChanged("ClearTime");
            }
        }

        /// <summary>
        /// 报警确认操作员
        /// </summary>
        public string Confirm
        {
            get
            {
                return m_confirm;
            }
            set
            {
                // The same applies here: writing m_confirm directly bypasses the Confirm notice.
                m_confirm = value;
                OnPropertyChanged("Confirm");
            }
        }

         /// <summary>
        /// 报警操作员.用于屏蔽报警操作员或者挂起操作员
        /// </summary>
        public string Operator 
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.Operator;
                }
                return "";
            }
            set
            {
                // With no alarm set, the write is dropped and no notice is raised, so the getter
                // keeps returning an empty string.
                if (Alarm != null)
                {
                    Alarm.Operator = value;
                    OnPropertyChanged("Operator");
                }
            }
        }
        /// <summary>
        /// 报警的当前状态
        /// </summary>
        public int Status 
        {
            get
            {
                if (Alarm != null)
                {
                    return Alarm.Status;
                }
                // Status falls back to -1 instead of the 0 used by the other int forwarders, so a
                // missing alarm can be told apart from a real status of 0.
                return -1;
            }
            set
            {
                // As with Operator, a write made while no alarm is set is ignored silently.
                if (Alarm != null)
                {
                    Alarm.Status = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        #endregion

        /// <summary>
        /// Property 改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 激活PropertyChanged事件
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        private void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when at least one handler is attached; with no subscribers,
            // property changes cost nothing beyond the null check.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
