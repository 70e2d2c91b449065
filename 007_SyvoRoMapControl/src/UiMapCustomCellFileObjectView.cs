/*
 * Wraps a custom map cell file object for a bindable list. The constructor copies the name,
 * description and file bytes from the cell, and builds a key from its class id, id and server
 * number. It then parses the byte buffer to get a thumbnail image and a type label. IsTick and No
 * raise PropertyChanged when set so bound views refresh; the other properties are set only in the
 * constructor.
 */
using System;
using System.Windows.Media.Imaging;
using System.IO;
using WelneTro.UiMessage;
using WelneTro.MapCtrl;
using System.ComponentModel;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiObject;

namespace SyvoRo.MapControl
{
    //自訂圖元向後台讀取上來的object
    public class UiMapCustomCellFileObjectView:INotifyPropertyChanged
    {
        public bool IsTick {
            get {
                return m_IsTick;
            }
            set {
                m_IsTick = value;
                OnPropertyChanged("IsTick");
            }
        }
        private bool m_IsTick = false;
        public int No {
            get {
                return m_No;
            }
            set {
                m_No = value;
                OnPropertyChanged("No");
            }
        }
        private int m_No = 0;
        public UiMapCustomCellFileObject CustomCell { get;private set; }
        public UiMJobjectKey ObjectKey { get;private set; }
        public string FullName { get;private set; }
        public byte[] Datas { get;private set; }
        public string Type { get;private set; }
        public string Description { get;private set; }
        public BitmapImage ThumbnailImage { get; private set; }
        public UiMapCustomCellFileObjectView(UiMapCustomCellFileObject cellObject)
        {
            this.CustomCell = cellObject;
            this.FullName = this.CustomCell.FullName;
            this.Description = this.CustomCell.Description;
            this.Datas = this.CustomCell.GetFileData();
            this.ObjectKey = new UiMJobjectKey()
            {
                ClassID = (int)this. CustomCell.ObjectClassId,
                ID = this.  CustomCell.Id,
                ServerNO = this.CustomCell.ServerNO.Value,
            };

            //先清用圖檔部分
            long ulByLen = BitConverter.ToInt64(this.Datas, 0);//書籤
            // The thumbnail length is an Int64 stored at byte offset 20, so the image bytes start
            // at offset 28.
            int i = 20;
            ulByLen = BitConverter.ToInt64(Datas, i);
            i += 8;
            // Rejects a negative length or one longer than the bytes left after offset 28. For
            // example, a 100-byte buffer allows at most 72 bytes, which keeps the copy inside the
            // buffer; otherwise the constructor throws.
            if (ulByLen < 0 || ulByLen > this.Datas.Length - i)
            {
                throw new InvalidDataException("Thumbnail length exceeds the size of the file data.");
            }
            byte[] thumbnailbytes = new byte[ulByLen];
            Array.Copy(this.Datas, i, thumbnailbytes, 0, thumbnailbytes.Length);

            // Wrapping the StreamSource assignment in BeginInit and EndInit makes the image load
            // from the copied thumbnail bytes.
            this.ThumbnailImage = new BitmapImage();
            this.ThumbnailImage.BeginInit();
            this.ThumbnailImage.StreamSource = new MemoryStream(thumbnailbytes);
            this.ThumbnailImage.EndInit();
            // After the image, i points at a 4-byte type code and then a 4-byte length, which are
            // read in that order.
            i += (int)ulByLen;

            MapCutomizeTypeEnum type = (MapCutomizeTypeEnum)BitConverter.ToInt32(Datas, i);
            i += 4;
            int iJsonLen = BitConverter.ToInt32(Datas, i);
            i += 4;
            // The type code is cast to MapCutomizeTypeEnum, and Services.GetText supplies its
            // display text.
            this.Type = Services.GetText(type);
        }
        
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler into a local means the null check and the call use the same
            // delegate, even if a subscriber is removed in between.
            var handler = this.PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
