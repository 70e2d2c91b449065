namespace WelneTro.UiObject
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Reading the custom alarms of a point from their native record: device, point index, item
    /// count, then per item its sequence, name, four alarm values, delay and method.
    /// </summary>
    public partial class UiDevicePointCustomAlarm
    {
        /// <summary>
        /// Null when the record is cut short.
        /// </summary>
        public static unsafe UiDevicePointCustomAlarm CreateDevicePointCustomAlarm(IntPtr pData, int nLength)
        {
            if (pData == IntPtr.Zero || nLength <= 0)
            {
                return null;
            }
            try
            {
                return Read(new BinaryReader(new UnmanagedMemoryStream((byte*) pData.ToPointer(), nLength)));
            }
            catch (EndOfStreamException)
            {
                return null;
            }
        }

        internal static UiDevicePointCustomAlarm Read(BinaryReader reader)
        {
            UiDevicePointCustomAlarm alarm = new UiDevicePointCustomAlarm();
            alarm.Device = reader.ReadInt32();
            alarm.PointIndex = reader.ReadInt32();
            int count = reader.ReadInt32();
            alarm.CustomAlarmItemSet = new HashSet<UiDevicePointCustomAlarmItem>();
            for (int i = 0; i < count; i++)
            {
                UiDevicePointCustomAlarmItem item = new UiDevicePointCustomAlarmItem();
                item.AlarmSeq = reader.ReadInt32();
                item.Name = reader.ReadString();
                item.AlarmDefine.AlarmDefineArray = new UiAlarmDefine[4];
                for (int j = 0; j < 4; j++)
                {
                    item.AlarmDefine.AlarmDefineArray[j].nValue = reader.ReadInt32();
                }
                item.AlarmDefine.nDelay = reader.ReadUInt16();
                item.AlarmDefine.nAlarmMethod = reader.ReadUInt16();
                alarm.CustomAlarmItemSet.Add(item);
            }
            return alarm;
        }
    }
}
