/*
 * Data models for a configuration generator. Point holds one configurable point: its address, the
 * read and write commands, type and direction codes, value range and scaling, and the display
 * settings. Conf holds device-level settings and an observable list of those points. Both classes
 * implement INotifyPropertyChanged so that bound views refresh when a notifying property changes.
 * Point's "...Text" properties translate between stored codes and display strings using lookup
 * dictionaries taken from InitialEnums.Instance in its constructor, so a bound control can show
 * and edit a readable label while the numeric or boolean code stays the stored value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using VCom.Windows.Common;

namespace WelneTro.GenerateConf
{
    /// <summary>
    /// One point row. Each setter stores the value and then raises PropertyChanged under the
    /// property's own name, even when the new value equals the old one. No setter checks its value
    /// against any other property.
    /// </summary>
    public class Point : INotifyPropertyChanged
    {
        private int m_index;
        private int m_address;
        private int m_readCommand;
        private int m_writeSingleCommand;
        private int m_writeMultipleCommand;
        private bool m_isWriteProtection;
        /// <summary>
        /// This field is public, so code can assign it directly. A direct write bypasses the
        /// IsAutoUpload setter and raises no change notification.
        /// </summary>
        public bool m_isAutoUpload;
        /// <summary>
        /// Starts as true, so a new Point reports IsSupportHide as true, and IsSupportHideText
        /// shows the label for true, until it is set otherwise.
        /// </summary>
        private bool m_isSupportHide = true;
        private int m_count;
        private string m_type;
        private int m_pointType;
        private int m_direction;
        private int m_deviceType;
        private int m_subDeviceType;
        private DataConversionType m_ConversionType;
        private int m_valueLength;
        private uint m_maxValue;
        private int m_minValue;
        private string m_pointName;
        private int m_value;
        private int m_saveTimeSpan;
        private string m_area;
        private string m_description;
        private int m_displayType;
        private int m_bit;
        private int m_decimal;
        private string m_Unit;
        /// <summary>
        /// Starts at 1 rather than the default 0 that every other numeric field gets.
        /// </summary>
        private Double m_Ratio = 1; 

        /// <summary>
        /// Fills every lookup table before any Text property can be read. The Text getters and
        /// setters read these dictionaries without a null check, so replacing one with null later
        /// makes them throw.
        /// </summary>
        public Point()
        {
            PointTypeValues = InitialEnums.Instance.PointTypeValues;
            DirectionValues = InitialEnums.Instance.DirectionValues;
            ReverseValues = InitialEnums.Instance.ReverseValues;
            TypeValues = InitialEnums.Instance.TypeValues;
            DisplayTypeValues = InitialEnums.Instance.DisplayTypeValues;
            IsWriteProtectionValues = InitialEnums.Instance.IsWriteProtectionValues;
            IsAutoUploadValues = InitialEnums.Instance.IsAutoUploadValues;
            IsSupportHideValues = InitialEnums.Instance.IsSupportHideValues;
        }
        public int Index
        {
            get
            {
                return m_index;
            }
            set
            {
                m_index = value;
                OnProperyChanged("Index");
            }
        }
        public int Address
        {
            get
            {
                return m_address;
            }
            set
            {
                m_address = value;
                OnProperyChanged("Address");
            }
        }
        public int ReadCommand
        {
            get
            {
                return m_readCommand;
            }
            set
            {
                m_readCommand = value;
                OnProperyChanged("ReadCommand");
            }
        }
        public int WriteSingleCommand
        {
            get
            {
                return m_writeSingleCommand;
            }
            set
            {
                m_writeSingleCommand = value;
                OnProperyChanged("WriteSingleCommand");
            }
        }
        public int WriteMultipleCommand
        {
            get
            {
                return m_writeMultipleCommand;
            }
            set
            {
                m_writeMultipleCommand = value;
                OnProperyChanged("WriteMultipleCommand");
            }
        }
        /// <summary>
        /// The same two-way mapping pattern is used by every Text property. The getter looks up the
        /// current code and returns its label. The setter searches the labels for the given string
        /// and writes the matching key through the real property, so the notification raised
        /// carries the underlying name, such as "IsWriteProtection", and not the Text property's
        /// name.
        /// </summary>
        public string IsWriteProtectionText
        {
            get
            {
                String value = null;
                // TryGetValue sets value to null when the current code has no entry, so the bound
                // text shows as empty instead of throwing.
                IsWriteProtectionValues.TryGetValue(m_isWriteProtection, out value);
                return value;
            }
            set
            {
                // This is a linear search by label, not by key. If two keys share a label, the
                // first one met in the dictionary's enumeration wins.
                var resultValue = from r in IsWriteProtectionValues where r.Value == value select r;
                // An unknown label, including null, matches nothing. The assignment is then
                // silently ignored: the code is unchanged and no event is raised.
                if (resultValue.Count() > 0)
                {
                    IsWriteProtection = resultValue.ElementAt<KeyValuePair<bool, String>>(0).Key;
                }
            }
        }
        public bool IsWriteProtection
        {
            get
            {
                return m_isWriteProtection;
            }
            set
            {
                m_isWriteProtection = value;
                OnProperyChanged("IsWriteProtection");
            }
        }
        /// <summary>
        /// Same label-to-code mapping as IsWriteProtectionText, applied to IsAutoUpload through
        /// IsAutoUploadValues.
        /// </summary>
        public string IsAutoUploadText
        {
            get
            {
                String value = null;
                IsAutoUploadValues.TryGetValue(m_isAutoUpload, out value);
                return value;
            }
            set
            {
                var resultValue = from r in IsAutoUploadValues where r.Value == value select r;
                if (resultValue.Count() > 0)
                {
                    IsAutoUpload = resultValue.ElementAt<KeyValuePair<bool, String>>(0).Key;
                }
            }
        }


        /// <summary>
        /// Same mapping for IsSupportHide. Because the field defaults to true, a new point shows
        /// the label stored under true.
        /// </summary>
        public string IsSupportHideText
        {
            get
            {
                String value = null;
                IsSupportHideValues.TryGetValue(m_isSupportHide, out value);
                return value;
            }
            set
            {
                var resultValue = from r in IsSupportHideValues where r.Value == value select r;
                if (resultValue.Count() > 0)
                {
                    IsSupportHide = resultValue.ElementAt<KeyValuePair<bool, String>>(0).Key;
                }
            }
        }




        public bool IsAutoUpload
        {
            get
            {
                return m_isAutoUpload;
            }
            set
            {
                m_isAutoUpload = value;
                OnProperyChanged("IsAutoUpload");
            }
        }
        public bool IsSupportHide
        {
            get
            {
                return m_isSupportHide;
            }
            set
            {
                m_isSupportHide = value;
                OnProperyChanged("IsSupportHide");
            }
        }
        public int Count
        {
            get
            {
                return m_count;
            }
            set
            {
                m_count = value;
                OnProperyChanged("Count");
            }
        }
        public string Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
                OnProperyChanged("Type");
            }
        }
        /// <summary>
        /// Example: if PointTypeValues holds the key 3 under some label, setting PointTypeText to
        /// that label sets PointType to 3 and raises PropertyChanged("PointType"). Reading
        /// PointTypeText afterwards returns that same label.
        /// </summary>
        public string PointTypeText
        {
            get
            {
                String value = null;
                PointTypeValues.TryGetValue(m_pointType, out value);
                return value;
            }
            set
            {
                var resultValue = from r in PointTypeValues where r.Value == value select r;
                if (resultValue.Count() > 0)
                {
                    this.PointType = resultValue.ElementAt<KeyValuePair<int, String>>(0).Key;
                }
            }
        }
        public int PointType
        {
            get
            {
                return m_pointType;
            }
            set
            {
                m_pointType = value;
                OnProperyChanged("PointType");
            }
        }
        public string DirectionText
        {
            get
            {
                String value = null;
                DirectionValues.TryGetValue(m_direction, out value);
                return value;
            }
            set
            {
                var resultValue = from r in DirectionValues where r.Value == value select r;
                if (resultValue.Count() > 0)
                {
                    this.Direction = resultValue.ElementAt<KeyValuePair<int, String>>(0).Key;
                }
            }
        }
        public int Direction
        {
            get
            {
                return m_direction;
            }
            set
            {
                m_direction = value;
                OnProperyChanged("Direction");
            }
        }

        public int DeviceType
        {
            get
            {
                return m_deviceType;
            }
            set
            {
                m_deviceType = value;
                OnProperyChanged("DeviceType");
            }
        }
        public int SubDeviceType
        {
            get
            {
                return m_subDeviceType;
            }
            set
            {
                m_subDeviceType = value;
                OnProperyChanged("SubDeviceType");
            }
        }
        /// <summary>
        /// Despite its name, this maps ConversionType and not a boolean. The label comes from
        /// ReverseValues, which is keyed by DataConversionType, and the setter writes the matching
        /// enum member back through ConversionType.
        /// </summary>
        public string IsReverseText
        {
            get
            {
                String value = null;
                ReverseValues.TryGetValue(m_ConversionType, out value);
                return value;
            }
            set
            {
                var resultValue = from r in ReverseValues where r.Value == value select r;
                if (resultValue.Count() > 0)
                {
                    this.ConversionType = resultValue.ElementAt<KeyValuePair<DataConversionType, String>>(0).Key;
                }
            }
        }
        public DataConversionType ConversionType
        {
            get
            {
                return m_ConversionType;
            }
            set
            {
                m_ConversionType = value;
                OnProperyChanged("ConversionType");
            }
        }
        public int ValueLength
        {
            get
            {
                return m_valueLength;
            }
            set
            {
                m_valueLength = value;
                OnProperyChanged("ValueLength");
            }
        }
        /// <summary>
        /// MaxValue is unsigned while MinValue is signed, and nothing here checks that the minimum
        /// is below the maximum.
        /// </summary>
        public uint MaxValue
        {
            get
            {
                return m_maxValue;
            }
            set
            {
                m_maxValue = value;
                OnProperyChanged("MaxValue");
            }
        }
        public int MinValue
        {
            get
            {
                return m_minValue;
            }
            set
            {
                m_minValue = value;
                OnProperyChanged("MinValue");
            }
        }
        public string PointName
        {
            get
            {
                return m_pointName;
            }
            set
            {
                m_pointName = value;
                OnProperyChanged("PointName");
            }
        }
        public int Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
                OnProperyChanged("Value");
            }
        }
        public int SaveTimeSpan
        {
            get
            {
                return m_saveTimeSpan;
            }
            set
            {
                m_saveTimeSpan = value;
                OnProperyChanged("SaveTimeSpan");
            }
        }
        public string Area
        {
            get
            {
                return m_area;
            }
            set
            {
                m_area = value;
                OnProperyChanged("Area");
            }
        }
        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description = value;
                OnProperyChanged("Description");
            }
        }
        public string DisplayTypeText
        {
            get
            {
                String value = null;
                DisplayTypeValues.TryGetValue(m_displayType, out value);
                return value;
            }
            set
            {
                var resultValue = from r in DisplayTypeValues where r.Value == value select r;
                if (resultValue.Count() > 0)
                {
                    DisplayType = resultValue.ElementAt<KeyValuePair<int, String>>(0).Key;
                }
            }
        }
        public int DisplayType
        {
            get
            {
                return m_displayType;
            }
            set
            {
                m_displayType = value;
                OnProperyChanged("DisplayType");
            }
        }
        public int Bit
        {
            get
            {
                return m_bit;
            }
            set
            {
                m_bit = value;
                OnProperyChanged("Bit");
            }
        }
        public int Decimal
        {
            get
            {
                return m_decimal;
            }
            set
            {
                m_decimal = value;
                OnProperyChanged("Decimal");
            }
        }
        public string Unit
        {
            get
            {
                return m_Unit;
            }
            set
            {
                m_Unit = value;
                OnProperyChanged("Unit");
            }
        }
        /// <summary>
        /// Stored and notified like the other numeric settings. Nothing in this class applies it to
        /// Value.
        /// </summary>
        public Double Ratio
        {
            get
            {
                return m_Ratio;
            }
            set
            {
                m_Ratio=value;
                OnProperyChanged("Ratio");
            }
        }
        /// <summary>
        /// Lookup tables that back the Text properties, mapping each code to its display label.
        /// They are plain auto-properties, so swapping a table raises no change event and bound
        /// Text values keep their old labels until something else triggers a refresh.
        /// </summary>
        public Dictionary<int, String> PointTypeValues
        {
            get;
            set;
        }
        public Dictionary<int, String> DirectionValues
        {
            get;
            set;
        }
        public Dictionary<DataConversionType, String> ReverseValues
        {
            get;
            set;
        }
        /// <summary>
        /// Unlike the other tables, this one is keyed by string, and no property in this class
        /// reads it. Type is stored as a raw string with no mapping.
        /// </summary>
        public Dictionary<String, String> TypeValues
        {
            get;
            set;
        }
        public Dictionary<int, String> DisplayTypeValues
        {
            get;
            set;
        }
        public Dictionary<bool, String> IsWriteProtectionValues
        {
            get;
            set;
        }
        public Dictionary<bool, String> IsAutoUploadValues
        {
            get;
            set;
        }
        public Dictionary<bool, String> IsSupportHideValues
        {
            get;
            set;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every notifying setter calls this with its property name as a string literal. A binding
        /// only refreshes if that string exactly matches the property name, so renaming a property
        /// means updating its literal too.
        /// </summary>
        public void OnProperyChanged(string propertyName)
        {
            // The null check skips raising when nothing has subscribed, because invoking a null
            // event would throw.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
    /// <summary>
    /// One configuration: a name, the source file paths, device-level settings such as
    /// write-protection, restart and restore addresses, and the list of points.
    /// </summary>
    public class Conf : INotifyPropertyChanged
    {
        /// <summary>
        /// Only ConfName raises a change notification. Mode, PreMode and the other auto-properties
        /// change silently, so bound views do not refresh when they are assigned.
        /// </summary>
        public int Mode { get; set; }
        public int PreMode { get; set; }

        private string m_ConfName;
        public string ConfName
        {
            get
            {
                return m_ConfName;
            }
            set
            {
                m_ConfName = value;
                OnProperyChanged("ConfName");
            }
        }
        public string XMLFile { get; set; }
        public string XLSFile { get; set; }
        public int VersionPoint { get; set; }
        public int SubAddressOffset { get; set; }
        public int WriteProtectionAddress { get; set; }
        public int WriteProtectionAddressCount { get; set; }
        public int WriteProtectionCommand { get; set; }
        public string WriteProtectionData { get; set; }
        public bool CanRestart { get; set; }
        public int RestartAddress { get; set; }
        public bool CanRestore { get; set; }
        public int RestoreAddress { get; set; }
        /// <summary>
        /// There is no initializer, so this is null until a caller assigns a collection. Adding or
        /// removing points notifies through ObservableCollection, but replacing the whole
        /// collection raises no PropertyChanged.
        /// </summary>
        public ObservableCollection<Point> Points
        {
            get;
            set;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Works the same way as Point.OnProperyChanged; in this class it is called only from the
        /// ConfName setter.
        /// </summary>
        public void OnProperyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
