/*
 * An event row model that reads start time, description, card type and device from the wrapped
 * alarm. When a newly set alarm carries the punch-card class, it unpacks card number, person ID,
 * reader index and cash amount from the alarm info parameters into private-set properties. Other
 * values, such as names and addresses, are plain settable properties left for other code to set.
 */
using System;
using WelneTro.UiObject;

namespace WelneTro.Alarm.AlarmEventsList.Utility
{
    public class EventRecord : AlarmEventRecord
    {
        /// <summary>
        /// This alarm class value marks punch-card records; RefreshPunchCardInfo and
        /// IsPunchCardRecord compare against it.
        /// </summary>
        private const int PunchCardRecordClass = -2147483642;

        #region Alarm对象有关属性

        public string StartTime { get { return (null != Alarm) ? Alarm.OccurTime.ToString("yyyy-MM-dd HH:mm:ss") : ""; } }
        public int PersonId { get; private set; }
        public UInt64 CardNo { get; private set; }
        public string CashReadType { get; set; }
        public string PersonName { get; set; }
        public string Description { get { return (null != Alarm) ? Alarm.Desc : ""; } }
        public string CardEventAddress { get; set; }
        public int CardType { get { return (null != Alarm) ? Alarm.AlarmClass : 0; } }
        public int DeviceId { get { return (null != Alarm) ? Alarm.AlarmSource : -1; } }
        public UInt64 CashAlarmId { get; set; }
        public string CardServerAddress { get; set; }
        public int PuchCash { get; private set; }
        public byte ReaderIndex { get; private set; }
        public string VechileNumber { get; private set; }

        private void RefreshPunchCardInfo()
        {
            if (null != Alarm && Alarm.AlarmClass == PunchCardRecordClass)
            {
                UiAlarmInfo alarminfo = Alarm.GetAlarmInfo();
                if (null != alarminfo)
                {
                    // At least five parameters are needed because index 4 is read; with fewer, the
                    // method logs and changes nothing.
                    if (alarminfo.Param.Length < 5)
                    {
                        TestHelper.OutputMsg("RefreshPunchCardInfo：刷卡参数个数有误", true);
                        return;
                    }

                    try
                    {
                        // The person ID is converted first, so if that fails no property changes;
                        // a failure later on leaves the earlier assignments in place, because the
                        // catch only logs.
                        uint personId = (uint)alarminfo.Param[0x01];
                        CardNo = (ulong)alarminfo.Param[0x00];
                        ReaderIndex = Convert.ToByte(alarminfo.Param[0x03]);
                        PersonId = (int)personId;
                        PuchCash = (int)Convert.ToUInt32(alarminfo.Param[0x04]);
                    }
                    catch
                    {
                        TestHelper.OutputMsg("RefreshPunchCardInfo：告警参数解析失败", true);
                    }
                }
            }
        }

        /// <summary>
        /// 是否是刷卡信息记录
        /// </summary>
        public bool IsPunchCardRecord
        {
            get
            {
                bool isPunchCardRecord = false;
                if (null != Alarm)
                {
                    isPunchCardRecord = Alarm.AlarmClass == PunchCardRecordClass;
                }

                return isPunchCardRecord;
            }
        }

        /// <summary>
        /// This runs from the base Alarm setter each time a different non-null alarm is set.
        /// </summary>
        protected override void ProcessAlarmChanged()
        {
            RefreshPunchCardInfo();
        }

        #endregion //Alarm对象有关属性
    }
}
