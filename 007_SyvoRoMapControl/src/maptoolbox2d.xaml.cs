using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using SyvoRo.Windows.Controls;
using WelneTro.MapCtrl;
using WelneTro.UiMessage;
using System.Drawing;
using System.IO;
using WelneTro.MessageCommonStruct;
using System.Windows.Controls.Primitives;
using System.Xml;
using WelneTro.Services;
using SyvoRo.Data;
using Size = System.Windows.Size;
using Rectangle = System.Drawing.Rectangle;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// MapToolbox2Dc
    /// </summary>
    public partial class MapToolbox2D : UiFloatingToolbox
    {
        private readonly string mConfigFileName = "MapToolbox2DConfig.xml";

        private MapCtrlEx mMapCtrl;

        public event EventHandler PropertyChanged;

        #region FieldAndProperty

        #region 切换至3D的操作

        /// <summary>
        /// 切换至3D的操作
        /// </summary>
        public Action SwitchTo3DMapAction { get; set; }

        #endregion

        #region 切换至Gis的操作

        /// <summary>
        /// 切换至Gis的操作
        /// </summary>
        public Action SwitchToGisMapAction { get; set; }

        #endregion


        public System.Windows.Visibility SwitchTo3DMap
        {
            get
            {
                return btnTo3DMap.Visibility;
            }
            set
            {
                btnTo3DMap.Visibility = value;
            }
        }

        public System.Windows.Visibility SwitchToGisMap
        {
            get
            {
                return btnToGisMap.Visibility;
            }
            set
            {
                btnToGisMap.Visibility = value;
            }
        }

        public System.Windows.Visibility ShowExtAndTips
        {
            get
            {
                return gridExtAndTips.Visibility;
            }
            set
            {
                gridExtAndTips.Visibility = value;
            }
        }

        public double ZoomMinimum
        {
            get
            {
                return mZoomBar.ZoomSlider.Minimum;
            }
        }

        #endregion

        #region Constructor


        public MapToolbox2D()
        {
            InitializeComponent();
            mZoomBtn.AddHandler(TreeView.MouseUpEvent, new MouseButtonEventHandler(ZoomButton_MouseUp), true);
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(MapToolbox2D_DataContextChanged);
            mZoomBar.SetBinding(WidthProperty, new Binding("ActualWidth") { Source = mZoomBtn });
            mZoomPopup.PlacementTarget = mZoomBtn;

            //读取配置文件
            LoadXml();
        }

        #endregion

        #region 保存读取xml文件
        /// <summary>
        /// 读取xml
        /// </summary>
        private void LoadXml()
        {
            System.String filePath = System.IO.Path.Combine(WelneTro.Services.UiServices.Path.ConfigPath, this.mConfigFileName);
            if (System.IO.File.Exists(filePath))
            {
                System.IO.File.SetAttributes(filePath, System.IO.FileAttributes.Normal);
            }
            try
            {
                XmlDocument mConfigXmlDoc = new XmlDocument();
                mConfigXmlDoc.XmlResolver = null;
                using (FileStream fs = new FileStream(filePath, System.IO.FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    mConfigXmlDoc.Load(fs);
                }
                XmlNode SwitchNode = mConfigXmlDoc.SelectSingleNode("//Config/SwitchTo3DMap");
                Visibility new3DVisibility = Visibility.Visible;
                if (SwitchNode != null && Enum.TryParse(SwitchNode.InnerText, out new3DVisibility))
                {
                    this.SwitchTo3DMap = new3DVisibility;
                }
                SwitchNode = mConfigXmlDoc.SelectSingleNode("//Config/SwitchToGisMap");
                Visibility newGisVisibility = Visibility.Visible;
                if (SwitchNode != null && Enum.TryParse(SwitchNode.InnerText, out newGisVisibility))
                {
                    this.SwitchToGisMap = newGisVisibility;
                }
            }
            catch
            {
                this.SwitchTo3DMap = Visibility.Visible;
                this.SwitchToGisMap = Visibility.Visible;
                SaveXml();
            }
        }

        /// <summary>
        /// 保存xml
        /// </summary>
        private void SaveXml()
        {
            XmlDocument mConfigXmlDoc = new XmlDocument();
            XmlElement ConfigElement = mConfigXmlDoc.CreateElement(@"Config");
            XmlElement switchTo3DMapElement = mConfigXmlDoc.CreateElement(@"SwitchTo3DMap");
            XmlElement switchToGisMapElement = mConfigXmlDoc.CreateElement(@"SwitchToGisMap");
            switchTo3DMapElement.InnerText = System.Enum.GetName(typeof(Visibility), this.SwitchTo3DMap);
            switchToGisMapElement.InnerText = System.Enum.GetName(typeof(Visibility), this.SwitchToGisMap);
            ConfigElement.AppendChild(switchTo3DMapElement);
            ConfigElement.AppendChild(switchToGisMapElement);
            mConfigXmlDoc.AppendChild(ConfigElement);
            mConfigXmlDoc.Save(System.IO.Path.Combine(WelneTro.Services.UiServices.Path.ConfigPath, this.mConfigFileName));

        }

        #endregion
        #region FuctionMethod

        /// <summary>
        /// 根据源图获取新的源
        /// </summary>
        /// <param name="size"></param>
        /// <param name="imgbytes"></param>
        /// <returns></returns>
        private BitmapImage GetWidthImage(Size size, byte[] imgbytes)
        {

            BitmapImage tempImage = null;
            if (imgbytes != null)
            {
                MemoryStream tempStream = new MemoryStream();
                Bitmap tempBitmap = new Bitmap(new MemoryStream(imgbytes));
                int diifBehind = ((int)size.Height - tempBitmap.Height) / 2;
                Bitmap tempBitmap2 = new Bitmap((int)size.Width, (int)size.Height);
                Graphics graphics = Graphics.FromImage(tempBitmap2);
                //取图片上边框1px的区域
                Rectangle tempUpRectangle = new Rectangle(0, 0, tempBitmap.Width, diifBehind);
                Rectangle tempUpRectangle2 = new Rectangle(0, 0, tempBitmap.Width, 1);
                graphics.DrawImage(tempBitmap, tempUpRectangle, tempUpRectangle2, GraphicsUnit.Pixel);
                //取图片下边框1px的区域
                tempUpRectangle = new Rectangle(0, diifBehind + tempBitmap.Height, tempBitmap.Width, diifBehind + tempBitmap.Height + diifBehind);
                tempUpRectangle2 = new Rectangle(0, tempBitmap.Height - 1, tempBitmap.Width, 1);
                graphics.DrawImage(tempBitmap, tempUpRectangle, tempUpRectangle2, GraphicsUnit.Pixel);
                tempBitmap2.Save(tempStream, System.Drawing.Imaging.ImageFormat.Png);
                tempStream.Position = 0;
                Bitmap tempBitmap3 = new Bitmap(new MemoryStream(tempStream.ToArray()));
                Bitmap tempBitmap4 = new Bitmap(tempBitmap3.Width, tempBitmap3.Height);
                Graphics graphics2 = Graphics.FromImage(tempBitmap4);
                //变换图片为BitmapImage格式
                tempImage = new BitmapImage();
                tempImage.BeginInit();
                tempImage.StreamSource = tempStream;
                tempImage.EndInit();

                graphics.Dispose();
                return tempImage;
            }
            return tempImage;
        }

        /// <summary>
        /// 根据源图获取新的源
        /// </summary>
        /// <param name="size"></param>
        /// <param name="imgbytes"></param>
        /// <returns></returns>
        private BitmapImage GetHeightImage(Size size, byte[] imgbytes)
        {
            BitmapImage tempImage = null;
            if (size.Width == 0 || size.Height == 0)
            {
                return tempImage;
            }
            if (imgbytes != null)
            {
                MemoryStream tempStream = new MemoryStream();
                Bitmap tempBitmap = new Bitmap(new MemoryStream(imgbytes));
                int diifBehind = ((int)size.Width - tempBitmap.Width) / 2;
                Bitmap tempBitmap2 = new Bitmap((int)size.Width, (int)size.Height);
                Graphics graphics = Graphics.FromImage(tempBitmap2);
                //取图片左边框1px的区域
                Rectangle tempUpRectangle = new Rectangle(0, 0, diifBehind, tempBitmap.Height);
                Rectangle tempUpRectangle2 = new Rectangle(0, 0, 1, tempBitmap.Height);
                graphics.DrawImage(tempBitmap, tempUpRectangle, tempUpRectangle2, GraphicsUnit.Pixel);
                //取图片右边框的区域
                tempUpRectangle = new Rectangle(diifBehind + tempBitmap.Width, 0, diifBehind + tempBitmap.Width + diifBehind, tempBitmap.Height);
                graphics.DrawImage(tempBitmap, tempUpRectangle, tempBitmap.Width - 1, 1, 2, tempBitmap.Height, GraphicsUnit.Pixel);
                tempBitmap2.Save(tempStream, System.Drawing.Imaging.ImageFormat.Png);
                tempStream.Position = 0;
                Bitmap tempBitmap3 = new Bitmap(new MemoryStream(tempStream.ToArray()));
                Bitmap tempBitmap4 = new Bitmap(tempBitmap3.Width, tempBitmap3.Height);
                Graphics graphics2 = Graphics.FromImage(tempBitmap4);
                //变换图片为BitmapImage格式
                tempImage = new BitmapImage();
                tempImage.BeginInit();
                tempImage.StreamSource = tempStream;
                tempImage.EndInit();

                graphics.Dispose();
                tempBitmap2.Dispose();
                tempBitmap.Dispose();
                return tempImage;
            }
            return tempImage;
        }

        #endregion

        #region EventFunction

        private void MapToolbox2D_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.mMapCtrl = this.DataContext as MapCtrlEx;
            if (this.mMapCtrl != null)
            {
                mZoomBar.ZommPanCon = this.mMapCtrl.ZoomPanel;
            }
        }

        /// <summary>
        /// 切换至3d按钮功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSwitchTo3D_Click(object sender, RoutedEventArgs e)
        {
            if (this.SwitchTo3DMapAction != null)
            {
                this.SwitchTo3DMapAction();
            }

        }

        private void btnSwitchToGisMap_Click(object sender, RoutedEventArgs e)
        {
            if (this.SwitchToGisMapAction != null)
            {
                this.SwitchToGisMapAction();
            }
        }

        private void btnFit_Click(object sender, RoutedEventArgs e)
        {
            this.mMapCtrl.AutoSize();
        }
        private void ZoomBtnon_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!this.mZoomPopup.StaysOpen)
            {
                return;
            }
            this.mZoomPopup.IsOpen = true;
            this.mZoomBtn.IsChecked = true;

        }

        private void ZoomBtnon_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.mZoomPopup.StaysOpen && !this.mZoomPopup.IsMouseOver && !this.mZoomBtn.IsMouseOver)
            {
                this.mZoomPopup.IsOpen = false;
                this.mZoomBtn.IsChecked = false;

            }
        }

        private void ZoomButton_MouseUp(object sender, MouseButtonEventArgs e)
        {

            bool openPopup = this.mZoomBtn.IsChecked.GetValueOrDefault();
            if (!openPopup && this.mZoomPopup.StaysOpen)
            {
                this.mZoomPopup.StaysOpen = false;
                this.mZoomBtn.IsChecked = new bool?(true);
                openPopup = true;
            }
            this.mZoomPopup.IsOpen = openPopup;
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            this.mZoomPopup.StaysOpen = true;
            this.mZoomBtn.IsChecked = false;
        }

        private void ColorPickerControlView_SelectedColorChanged(object sender, DialogEventArgs e)
        {
            try
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, e);
                }
            }
            catch { }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, e);
                }
            }
            catch { }
        }

        #endregion

        #region Public Function

        /// <summary>
        /// 扫控小max，min值
        /// </summary>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        public void ScanlMinValueAndMacValue(double minValue, double maxValue)
        {
            if (this.mMapCtrl == null)
            {
                return;
            }

            maxValue = Math.Min(maxValue, this.mMapCtrl.ZoomPanel.MaxContentScale);
            minValue = Math.Max(minValue, this.mMapCtrl.ZoomPanel.MinContentScale);
            this.mZoomBar.ScanlMinValueAndMacValue(minValue, maxValue);
        }

        /// <summary>
        /// 添加按钮
        /// </summary>
        /// <param name="element"></param>
        public void AddBarControl(FrameworkElement element)
        {
            if (element is System.Windows.Controls.Button)//Button
            {
                element.SetResourceReference(FrameworkElement.StyleProperty, "mapButtonBase");
            }
            else if (element is System.Windows.Controls.Primitives.ToggleButton)//ToggleButton
            {
                element.SetResourceReference(FrameworkElement.StyleProperty, "mapToggleButtonBase");
            }
            this.Children.Insert(0, element);

        }

        /// <summary>
        /// 获取错称的正方形图
        /// </summary>
        /// <param name="m_TcpCom"></param>
        /// <param name="m_FocuseObjectIdentity"></param>
        /// <param name="panelSize"></param>
        /// <param name="m_defaultbytes"></param>
        public void ExtImage(WelneTro.UiMessage.UiServerTcpCommunication m_TcpCom, UiObjectIdentity m_FocuseObjectIdentity, Size panelSize, byte[] m_defaultbytes)
        {
            WelneTro.Tree.UiTreeDataNode treeDataNode = ServerManager.GlobalServerManager.TreeData.GetNode(m_TcpCom.TopLevelServerNodeID, m_FocuseObjectIdentity.ClassId, m_FocuseObjectIdentity.Id);
            if (treeDataNode == null)
            {
                return;
            }
            byte[] imgbyte;
            System.Windows.Media.Imaging.BitmapImage newBitmapImage;
            System.IO.MemoryStream memoryStream;
            if (CacheMapData.IsCacheExtImageData(new UiObjectIdentity(m_FocuseObjectIdentity.ClassId, m_FocuseObjectIdentity.Id), treeDataNode.ObjectInfo.ModifiedTime, ParseUtility.ConvertMachineCodeToString(m_TcpCom.MachineCode), out imgbyte))
            {
                newBitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                memoryStream = new System.IO.MemoryStream(imgbyte);
                newBitmapImage.BeginInit();
                newBitmapImage.StreamSource = memoryStream;
                newBitmapImage.EndInit();
                mMapCtrl.ExtImage(newBitmapImage);
            }

            Bitmap tempBitmap = null;
            byte[] tempimgbytes = null;
            //如果当前底图不为空
            if (this.mMapCtrl.UiMapCanvas.BackImageBytes != null)
            {
                tempimgbytes = this.mMapCtrl.UiMapCanvas.BackImageBytes;
            }
            else
            {
                tempimgbytes = m_defaultbytes;
            }
            if (tempimgbytes == null)
            {
                return;
            }
            tempBitmap = new Bitmap(new MemoryStream(tempimgbytes));
            if (tempBitmap.Width > tempBitmap.Height && (double)tempBitmap.Width / tempBitmap.Height > panelSize.Width / panelSize.Height)
            {
                var tempBitmapImage = this.GetWidthImage(panelSize, tempimgbytes);
                if (tempBitmapImage == null)
                {
                    return;
                }
                mMapCtrl.ExtImage(tempBitmapImage);
                CacheMapData.SaveExtImageData(new UiObjectIdentity(treeDataNode.ObjectInfo.ObjectClassId, treeDataNode.ObjectInfo.Id), treeDataNode.ObjectInfo.ModifiedTime, ParseUtility.ConvertMachineCodeToString(m_TcpCom.MachineCode),
                                   ((MemoryStream)tempBitmapImage.StreamSource).ToArray());
            }
            else
            {
                var tempBitmapImage = this.GetHeightImage(panelSize, tempimgbytes);
                if (tempBitmapImage == null)
                {
                    return;
                }
                mMapCtrl.ExtImage(tempBitmapImage);
                CacheMapData.SaveExtImageData(new UiObjectIdentity(treeDataNode.ObjectInfo.ObjectClassId, treeDataNode.ObjectInfo.Id), treeDataNode.ObjectInfo.ModifiedTime, ParseUtility.ConvertMachineCodeToString(m_TcpCom.MachineCode),
                   ((MemoryStream)tempBitmapImage.StreamSource).ToArray());
            }
            tempBitmap.Dispose();
        }
        #endregion
    }
}
