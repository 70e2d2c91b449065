namespace WelneTro.UiObject
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// One filter type of an alarm filter scheme: the alarm classes, levels and card results it
    /// lets through.
    /// </summary>
    public class UiFilterType
    {
        public int ID;
        public string StrName = string.Empty;
        public HashSet<int> AlarmClass = new HashSet<int>();
        public HashSet<int> PreDefAlarmLevel = new HashSet<int>();
        public HashSet<int> CustomAlarmLevel = new HashSet<int>();
        public HashSet<int> BrushResult = new HashSet<int>();
    }

    /// <summary>
    /// Wraps a native alarm filter scheme: a list of filter types, each with its own id.
    /// </summary>
    public class UiAlarmFilterWay : UiNameObject
    {
        public UiAlarmFilterWay(IntPtr pObject) : base(pObject) { }
        public static new UiNameObject CreateCore(IntPtr ptr) { return new UiAlarmFilterWay(ptr); }
        public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiAlarmFilterWay.CreateCore)); }
        public new static UiClassID ClassId { get { return UiClassID.UiAlarmFilterWay; } }

        /// <summary>
        /// A copy of the filter types, in order.
        /// </summary>
        public List<UiFilterType> FilterTypeList
        {
            get
            {
                List<UiFilterType> list = new List<UiFilterType>();
                BinaryReader reader = this.ReadBlob("FilterType");
                if (reader != null)
                {
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        UiFilterType filterType = new UiFilterType();
                        filterType.ID = reader.ReadInt32();
                        filterType.StrName = reader.ReadString();
                        filterType.AlarmClass = UiParamList.ReadIds(reader);
                        filterType.PreDefAlarmLevel = UiParamList.ReadIds(reader);
                        filterType.CustomAlarmLevel = UiParamList.ReadIds(reader);
                        filterType.BrushResult = UiParamList.ReadIds(reader);
                        list.Add(filterType);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Adds the filter type under a new id, one above the highest in the scheme.
        /// </summary>
        public void InsertFilterType(UiFilterType filterType)
        {
            List<UiFilterType> list = this.FilterTypeList;
            int id = 0;
            foreach (UiFilterType item in list)
            {
                id = Math.Max(id, item.ID);
            }
            filterType.ID = id + 1;
            list.Add(filterType);
            this.Write(list);
        }

        public void DelFilterType(int index)
        {
            List<UiFilterType> list = this.FilterTypeList;
            if (index >= 0 && index < list.Count)
            {
                list.RemoveAt(index);
                this.Write(list);
            }
        }

        /// <summary>
        /// Replaces the filter type at the index; it keeps the id of the one it replaces.
        /// </summary>
        public void SetFilterType(int index, UiFilterType filterType)
        {
            List<UiFilterType> list = this.FilterTypeList;
            if (index >= 0 && index < list.Count)
            {
                filterType.ID = list[index].ID;
                list[index] = filterType;
                this.Write(list);
            }
        }

        private void Write(List<UiFilterType> list)
        {
            this.WriteBlob("FilterType", writer =>
            {
                writer.Write(list.Count);
                foreach (UiFilterType item in list)
                {
                    writer.Write(item.ID);
                    writer.Write(item.StrName ?? string.Empty);
                    UiParamList.Write(writer, item.AlarmClass);
                    UiParamList.Write(writer, item.PreDefAlarmLevel);
                    UiParamList.Write(writer, item.CustomAlarmLevel);
                    UiParamList.Write(writer, item.BrushResult);
                }
            });
        }
    }
}
