/*
 * An alarm row model that reads each displayed field from the wrapped UiAlarm when it is asked
 * for. Every getter returns a default (0, empty text, null, -1 or the unknown level) while no
 * alarm is set. Times are formatted as yyyy-MM-dd HH:mm:ss text, with a zero date shown blank. The
 * class name comes from the base's cached AlarmEventClassDesc. When the alarm is replaced, the
 * base raises a change for Alarm, and ProcessAlarmChanged below notifies a fixed set of dependent
 * properties.
 */
using System;
using WelneTro.Common;
using WelneTro.UiObject;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.Alarm.AlarmEventsList.Utility
{
    public class AlarmRecord : AlarmEventRecord
    {
        private string alarmSourceName;
        public string AlarmSourceName
        {
            get
            {
                return alarmSourceName;
            }
            set
            {
                // Setting the source name notifies bindings, unlike AlarmAddress, which is a plain
                // auto-property.
                alarmSourceName = value;
                OnPropertyChanged("AlarmSourceName");
            }
        }

        public string AlarmAddress { get; set; }

        /// <summary>
        /// Each of these integer getters forwards the matching UiAlarm member and gives 0 without
        /// an alarm, so a 0 cannot tell a missing alarm from a real zero value.
        /// </summary>
        public int Actuator
        {
            get
            {
                if (null != Alarm)
                {
                    return Alarm.Actuator;
                }

                return 0;
            }
        }

        public int AlarmClass
        {
            get
            {
                if (null != Alarm)
                {
                    return Alarm.AlarmClass;
                }

                return 0;
            }
        }

        /// <summary>
        /// This reads the base property, so it stays null until MachineCodeString is set and then
        /// keeps the first name computed.
        /// </summary>
        public string AlarmClassDesc
        {
            get
            {
                return AlarmEventClassDesc;
            }
        }

        public int AlarmCondition
        {
            get
            {
                if (null != Alarm)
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

        public int AlarmConfirmType
        {
            get
            {
                if (null != Alarm)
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

        public int AlarmSource
        {
            get
            {
                if (null != Alarm)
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

        public int AlarmSourceClass
        {
            get
            {
                if (null != Alarm)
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

        public int AlarmTemplate
        {
            get
            {
                if (null != Alarm)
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

        public int AreaID
        {
            get
            {
                if (null != Alarm)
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

        public string ConfirmDes
        {
            get
            {
                if (null != Alarm)
                {
                    return Alarm.ConfirmDes;
                }

                return "";
            }
            private set
            {
                value = Alarm.ConfirmDes;
            }
        }

        /// <summary>
        /// data is null without an alarm, whereas the text getters give an empty string.
        /// </summary>
        public byte[] data
        {
            get
            {
                if (null != Alarm)
                {
                    return Alarm.data;
                }

                return null;
            }
            private set
            {
                value = Alarm.data;
            }
        }

        public int DataVersion
        {
            get
            {
                if (null != Alarm)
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

        public string Desc
        {
            get
            {
                if (null != Alarm)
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
        /// The alarm's level number is cast to AlarmLevel; without an alarm, the unknown global
        /// level is cast the same way.
        /// </summary>
        public AlarmLevel Level
        {
            get
            {
                if (null != Alarm)
                {
                    return (AlarmLevel)Alarm.Level;
                }

                return (AlarmLevel)GlobalAlarmLevel.UnKnown;
            }
        }

        /// <summary>
        /// 产生级别的显示名称
        /// </summary>
        public string LevelDesc
        {
            get
            {
                // The text comes from the multi-language service for the level value, so it
                // follows Level and is announced in ProcessAlarmChanged.
                return WelneTro.Utility.MultiLanguage.Services.GetText(Level);
            }
        }

        /// <summary>
        /// Bindings see the time only as a string; for this fixed-width format, text order matches
        /// time order.
        /// </summary>
        public string OccurTime
        {
            get
            {
                if (null != Alarm)
                {
                    DateTime tmpTime = Alarm.OccurTime;
                    // ToOADate is 0 both for the default DateTime and for 1899-12-30 00:00, so an
                    // unset occur time shows as an empty string instead of a year-0001 date.
                    if (tmpTime.ToOADate() == 0)
                    {
                        return string.Empty;
                    }

                    return Alarm.OccurTime.ToString("yyyy-MM-dd HH:mm:ss");
                }

                return "";
            }
        }

        public int OperatorID
        {
            get
            {
                if (null != Alarm)
                {
                    return Alarm.OperatorID;
                }

                return 0;
            }
        }

        public string ClearTime
        {
            get
            {
                if (null != Alarm)
                {
                    DateTime tmpTime = Alarm.ClearTime;
                    // The same zero-date rule as OccurTime applies, so a default clear time shows
                    // blank.
                    if (tmpTime.ToOADate() == 0)
                    {
                        return string.Empty;
                    }

                    return Alarm.ClearTime.ToString("yyyy-MM-dd HH:mm:ss");
                }

                return "";
            }
        }

        public string Confirm
        {
            get
            {
                if (null != Alarm)
                {
                    DateTime tmpTime = Alarm.Confirm;
                    // The confirmation time is returned as text, blank under the same zero-date
                    // rule.
                    if (tmpTime.ToOADate() == 0)
                    {
                        return string.Empty;
                    }

                    return Alarm.Confirm.ToString("yyyy-MM-dd HH:mm:ss");
                }

                return "";
            }
        }

        public string Operator
        {
            get
            {
                if (null != Alarm)
                {
                    return Alarm.Operator;
                }

                return "";
            }
        }

        public int Status
        {
            get
            {
                if (null != Alarm)
                {
                    return Alarm.Status;
                }

                // -1 is returned when no alarm is set.
                return -1;
            }
        }

        public bool IsConfirmed
        {
            get
            {
                // IsConfirmed and IsEnded delegate to the alarm's own IsConfirmed and IsCleared
                // checks and are false without an alarm.
                bool isConfirmed = false;
                if (null != Alarm)
                {
                    isConfirmed = Alarm.IsConfirmed();
                }

                return isConfirmed;
            }
        }

        public bool IsEnded
        {
            get
            {
                bool isEnded = false;
                if (null != Alarm)
                {
                    isEnded = Alarm.IsCleared();
                }

                return isEnded;
            }
        }

        protected override void ProcessAlarmChanged()
        {
            // Only these five names are announced besides Alarm itself; a binding to another
            // property, such as Desc or AlarmClass, is not told of the new alarm by this method.
            OnPropertyChanged("Operator");
            OnPropertyChanged("Confirm");
            OnPropertyChanged("ClearTime");
            OnPropertyChanged("Status");
            OnPropertyChanged("LevelDesc");
        }
    }
}
