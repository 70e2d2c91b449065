namespace WelneTro.UiObject
{
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// The half of UiDeviceBase that finds the custom alarms of its points, kept with the device
    /// as a count of point records (see UiDevicePointCustomAlarm).
    /// </summary>
    public partial class UiDeviceBase
    {
        /// <summary>
        /// The device's model within its class (an int at 0x134).
        /// </summary>
        public unsafe int ObjectSubClassID
        {
            get { return (this.m_pDevice == null) ? 0 : *((int*) (((byte*) this.m_pDevice) + 0x134)); }
            set { if (this.m_pDevice != null) *((int*) (((byte*) this.m_pDevice) + 0x134)) = value; }
        }

        /// <summary>
        /// The item with the sequence number and the point record that holds it; null for both
        /// when none has it.
        /// </summary>
        public UiDevicePointCustomAlarmItem GetDevicePointCustomAlarm(int nAlarmSeq, out UiDevicePointCustomAlarm keyAlarm)
        {
            keyAlarm = null;
            CNameObjectData data = this.NativeData;
            byte[] bytes;
            if (data == null || !data.Blobs.TryGetValue("CustomAlarm", out bytes))
            {
                return null;
            }
            BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                UiDevicePointCustomAlarm alarm = UiDevicePointCustomAlarm.Read(reader);
                foreach (UiDevicePointCustomAlarmItem item in alarm.CustomAlarmItemSet)
                {
                    if (item.AlarmSeq == nAlarmSeq)
                    {
                        keyAlarm = alarm;
                        return item;
                    }
                }
            }
            return null;
        }
    }
}
