/*
 * Holds the settings of one alarm type: machine code, ids, name, display color, visibility and
 * sound options such as file, play count, play type and format. The setters of Color, PlayCount,
 * SoundFile, IsShow, PlayType and SoundFormat store the value and then call AlarmTypeNotifyChanged
 * with the property's name, so a listener such as a WPF binding learns which value changed. The
 * other properties are plain auto or backing-field properties that raise nothing. All state lives
 * in the instance, and setters need no order.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace WelneTro.Alarm.AlarmEventsList
{
    public class CustomTypeInfo : INotifyPropertyChanged
    {
        #region 属性
        public string MachineCode { get; set; }

        public long CustomTypeId { get; set; }

        public int FilterWayId { get; set; }

        public string CustomTypeName { get; set; }

        /// <summary>
        /// Starts as a black brush, so a type whose color is never set still has a brush to draw
        /// with.
        /// </summary>
        private SolidColorBrush m_color = new SolidColorBrush(Colors.Black);
         public SolidColorBrush Color
        {
            get
            {
                return m_color;
            }
            set
            {
                // No equality check is made, so assigning the same brush again still raises
                // PropertyChanged.
                m_color = value;
                AlarmTypeNotifyChanged("Color");
            }
        }

         /// <summary>
         /// 播放次数
         /// </summary>
         private int playCount;

         /// <summary>
         /// 播放次数
         /// </summary>
         public int PlayCount
         {
             get
             {
                 return this.playCount;
             }
             set
             {
                 // Any int is accepted here, including zero or negative counts; no range is
                 // enforced.
                 this.playCount = value;
                 AlarmTypeNotifyChanged("PlayCount");
             }
         }

         /// <summary>
         /// 报警声音文件
         /// </summary>
         private string soundFile;

         /// <summary>
         /// 报警声音文件
         /// </summary>
         public string SoundFile
         {
             get
             {
                 return this.soundFile;
             }
             set
             {
                 this.soundFile = value;
                 AlarmTypeNotifyChanged("SoundFile");
             }
         }

         /// <summary>
         /// 是否显示
         /// </summary>
         private bool m_IsShow = true;

         /// <summary>
         /// 是否显示
         /// </summary>
         public bool IsShow
         {
             get
             {
                 return m_IsShow;
             }
             set
             {
                 // The field starts true, so a new type counts as shown until this setter is given
                 // false.
                 m_IsShow = value;
                 AlarmTypeNotifyChanged("IsShow");
             }
         }

        #region 语音播报相关属性

         /// <summary>
         /// 播放类型
         /// </summary>
         private SoundPlayType m_PlayType;

         /// <summary>
         /// 声音格式
         /// </summary>
         private AlarmSoundFormat m_SoundFormat;

         /// <summary>
         /// 播放类型
         /// </summary>
         public SoundPlayType PlayType
         {
             get
             {
                 return m_PlayType;
             }
             set
             {
                 m_PlayType = value;
                 AlarmTypeNotifyChanged("PlayType");
             }
         }

         /// <summary>
         /// 声音格式
         /// </summary>
         public AlarmSoundFormat SoundFormat
         {
             get
             {
                 return m_SoundFormat;
             }
             set
             {
                 m_SoundFormat = value;
                 AlarmTypeNotifyChanged("SoundFormat");
             }
         }

         /// <summary>
         /// 值变化时触发
         /// </summary>
         private bool m_IsTriggerChange;

         /// <summary>
         /// 值变化时触发
         /// </summary>
         public bool IsTriggerChange
         {
             get { return m_IsTriggerChange; }
             // Unlike the sound properties beside it, this setter calls no notification, so
             // changing it raises no PropertyChanged event.
             set { m_IsTriggerChange = value; }
         }

        #endregion

        #endregion

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name passed in must match the property's name exactly, or listeners keyed on that
        /// name will not react. Nothing happens when no handler is attached.
        /// </summary>
        private void AlarmTypeNotifyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}
