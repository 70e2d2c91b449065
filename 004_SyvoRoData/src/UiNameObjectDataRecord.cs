/*
 * Holds a modification time, a flag for whether the data has been synchronized from the server,
 * and a save mode, starting at the earliest possible time, unsynchronized, in Add mode.
 */
using System;

namespace SyvoRo.Data
{
    internal class UiNameObjectDataRecord
    {
        public UiNameObjectDataRecord()
        {
            ModifiedTime = DateTime.MinValue;
            HasSynchronizedFromServer = false;
            SaveMode = WelneTro.UiObject.UiObjectSaveMode.Add;
        }

        public DateTime ModifiedTime { get; set; }

        public bool HasSynchronizedFromServer { get; set; }

        public WelneTro.UiObject.UiObjectSaveMode SaveMode { get; set; }
    }
}
