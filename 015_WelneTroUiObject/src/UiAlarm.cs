/*
 * Holds one alarm in public fields and moves it between three forms: a binary record that LoadData
 * reads and ToBytes writes in the same field order, the native _AlarmInfo block that GetAlarmInfo
 * fills, and the Status bits that IsConfirmed and IsCleared test. LoadData parses into a scratch
 * UiAlarm and copies into this one only after the whole record was read, so a short record leaves
 * the alarm untouched.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// One alarm as the server reports it: what raised it (source and class), where (area,
    /// device), when, and how far it has been handled (confirmed, cleared).
    /// </summary>
    public class UiAlarm
    {
        /// <summary>Status bit of a confirmed alarm.</summary>
        public const int StatusConfirmed = 1;
        /// <summary>Status bit of a cleared alarm.</summary>
        public const int StatusCleared = 2;

        public ulong ID;
        public UiServerNO ServerNO;
        public int Actuator;
        public int AlarmClass;
        public int AlarmCondition;
        public int AlarmConfirmType;
        public int AlarmSource;
        public int AlarmSourceClass;
        public int AlarmTemplate;
        public int AreaID;
        public int nDeviceID;
        public int DataVersion;
        public int Level;
        public int OperatorID;
        /// <summary>
        /// A bit set tested with the Status constants; a value of 3 reads as both confirmed and
        /// cleared.
        /// </summary>
        public int Status;
        public DateTime OccurTime;
        public DateTime ClearTime;
        public DateTime Confirm;
        public string ConfirmDes = string.Empty;
        public string Desc = string.Empty;
        public string Operator = string.Empty;
        /// <summary>
        /// Bytes carried with the alarm; they travel in the record but not in _AlarmInfo.
        /// </summary>
        public byte[] data = new byte[0];
        /// <summary>
        /// Eight slots as created; LoadData always reads eight, and ToBytes pads or cuts to eight.
        /// </summary>
        public int[] Param = new int[8];

        /// <summary>
        /// U1 makes the bool cross to native code as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsConfirmed()
        {
            return (this.Status & StatusConfirmed) != 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCleared()
        {
            return (this.Status & StatusCleared) != 0;
        }

        /// <summary>
        /// The alarm's native record (class, level, source, time, parameters).
        /// </summary>
        public unsafe UiAlarmInfo GetAlarmInfo()
        {
            // Zeroed, so slots past a short Param array stay 0; the pointer is handed to the
            // returned UiAlarmInfo.
            _AlarmInfo* pInfo = (_AlarmInfo*) NativeMemory.AllocZeroed((nuint) sizeof(_AlarmInfo));
            pInfo->nAlarmClass = this.AlarmClass;
            pInfo->nLevel = this.Level;
            pInfo->nSourceClass = this.AlarmSourceClass;
            pInfo->nSourceId = this.AlarmSource;
            // ToBinary keeps the DateTime's Kind, so FromBinary gives the same instant back.
            pInfo->tTime = this.OccurTime.ToBinary();
            for (int i = 0; i < 8 && i < this.Param.Length; i++)
            {
                pInfo->Param[i] = this.Param[i];
            }
            return new UiAlarmInfo(pInfo);
        }

        /// <summary>
        /// Reads the alarm from its record; false, leaving the alarm as it was, when the record is
        /// cut short.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool LoadData(byte[] bytes)
        {
            if (bytes == null)
            {
                return false;
            }
            UiAlarm alarm = new UiAlarm();
            try
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
                alarm.ID = reader.ReadUInt64();
                alarm.ServerNO = new UiServerNO(reader.ReadInt32());
                alarm.Actuator = reader.ReadInt32();
                alarm.AlarmClass = reader.ReadInt32();
                alarm.AlarmCondition = reader.ReadInt32();
                alarm.AlarmConfirmType = reader.ReadInt32();
                alarm.AlarmSource = reader.ReadInt32();
                alarm.AlarmSourceClass = reader.ReadInt32();
                alarm.AlarmTemplate = reader.ReadInt32();
                alarm.AreaID = reader.ReadInt32();
                alarm.nDeviceID = reader.ReadInt32();
                alarm.DataVersion = reader.ReadInt32();
                alarm.Level = reader.ReadInt32();
                alarm.OperatorID = reader.ReadInt32();
                alarm.Status = reader.ReadInt32();
                alarm.OccurTime = DateTime.FromBinary(reader.ReadInt64());
                alarm.ClearTime = DateTime.FromBinary(reader.ReadInt64());
                alarm.Confirm = DateTime.FromBinary(reader.ReadInt64());
                alarm.ConfirmDes = reader.ReadString();
                alarm.Desc = reader.ReadString();
                alarm.Operator = reader.ReadString();
                // The int before the data is its byte count; ReadBytes returns fewer bytes if the
                // record is shorter, and the Param reads that follow then hit the end.
                alarm.data = reader.ReadBytes(reader.ReadInt32());
                for (int i = 0; i < alarm.Param.Length; i++)
                {
                    alarm.Param[i] = reader.ReadInt32();
                }
            }
            catch (EndOfStreamException)
            {
                // Only running out of bytes is caught; a negative data length still throws, out of
                // ReadBytes.
                return false;
            }
            // Param and data take the scratch object's new arrays rather than having the old ones
            // filled.
            this.ID = alarm.ID; this.ServerNO = alarm.ServerNO; this.Actuator = alarm.Actuator;
            this.AlarmClass = alarm.AlarmClass; this.AlarmCondition = alarm.AlarmCondition;
            this.AlarmConfirmType = alarm.AlarmConfirmType; this.AlarmSource = alarm.AlarmSource;
            this.AlarmSourceClass = alarm.AlarmSourceClass; this.AlarmTemplate = alarm.AlarmTemplate;
            this.AreaID = alarm.AreaID; this.nDeviceID = alarm.nDeviceID; this.DataVersion = alarm.DataVersion;
            this.Level = alarm.Level; this.OperatorID = alarm.OperatorID; this.Status = alarm.Status;
            this.OccurTime = alarm.OccurTime; this.ClearTime = alarm.ClearTime; this.Confirm = alarm.Confirm;
            this.ConfirmDes = alarm.ConfirmDes; this.Desc = alarm.Desc; this.Operator = alarm.Operator;
            this.data = alarm.data; this.Param = alarm.Param;
            return true;
        }

        /// <summary>
        /// The record LoadData reads.
        /// </summary>
        public byte[] ToBytes()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // Record layout: an 8-byte ID, the server number, the thirteen ints in the order
            // LoadData reads them, three 8-byte times, three length-prefixed strings, an int byte
            // count with the data, and eight int parameters.
            writer.Write(this.ID);
            writer.Write(this.ServerNO.Value);
            foreach (int value in new int[] { this.Actuator, this.AlarmClass, this.AlarmCondition, this.AlarmConfirmType, this.AlarmSource,
                this.AlarmSourceClass, this.AlarmTemplate, this.AreaID, this.nDeviceID, this.DataVersion, this.Level, this.OperatorID, this.Status })
            {
                writer.Write(value);
            }
            writer.Write(this.OccurTime.ToBinary());
            writer.Write(this.ClearTime.ToBinary());
            writer.Write(this.Confirm.ToBinary());
            // Null strings are written empty, so a record with every string empty and no data is
            // 127 bytes: 64 of ID and ints, 24 of times, three 1-byte lengths, a 4-byte count and
            // 32 of parameters.
            writer.Write(this.ConfirmDes ?? string.Empty);
            writer.Write(this.Desc ?? string.Empty);
            writer.Write(this.Operator ?? string.Empty);
            // A null data array is written as a 0 count, so LoadData reads it back as an empty
            // array, not null.
            writer.Write(this.data == null ? 0 : this.data.Length);
            if (this.data != null)
            {
                writer.Write(this.data);
            }
            // Always eight parameters, padded with 0 or with extras dropped, to match LoadData's
            // fixed eight reads.
            for (int i = 0; i < 8; i++)
            {
                writer.Write(i < this.Param.Length ? this.Param[i] : 0);
            }
            writer.Flush();
            return stream.ToArray();
        }
    }
}
