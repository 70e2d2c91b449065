/*
 * A wizard page that edits a device group's name, description and one map image. EnterPage copies
 * these from a UiAreaGroup initiator into the text boxes and keeps the bytes of the group's first
 * stored image. The browse button can replace those bytes with a chosen file, and the clear button
 * can remove the map. ExitPage checks the name and writes name, description and image slot 0 back
 * to a UiAreaGroup accepter. The shown bitmap DeviceGroupMap and the raw bytes m_MapImageData are
 * kept side by side, and ExitPage saves the bytes only while the bitmap is non-null.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;



using VCom.Windows;
using VCom.Windows.Common;
using VCom.Windows.SystemDialogControl;
using VCom.DeviceAPI;

using WelneTro;
using WelneTro.UiObject;
using WelneTro.Services;

#endregion

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Interaction logic for DeviceGroupManagerPage.xaml
    /// </summary>
    public partial class DeviceGroupManagerPage : UserControl, IWizardContent
    {
        #region 设备分类地图

        /// <summary>
        /// The XAML can bind to this property; its default of null means no map is shown.
        /// </summary>
        public static readonly DependencyProperty DeviceGroupMapProperty =
            DependencyProperty.Register("DeviceGroupMap",
            typeof(BitmapImage), typeof(DeviceGroupManagerPage), new UIPropertyMetadata(null));
        public BitmapImage DeviceGroupMap
        {
            get { return (BitmapImage)GetValue(DeviceGroupMapProperty); }
            set { SetValue(DeviceGroupMapProperty, value); }
        }

        /// <summary>
        /// The raw image bytes behind DeviceGroupMap; ExitPage stores these bytes, not the bitmap.
        /// </summary>
        private byte[] m_MapImageData;
        #endregion

        #region IWizardContent Members
        private string m_WizardContentTitle = "添加设备组";
        public DeviceGroupManagerPage()
        {
            InitializeComponent();
        }

        public string WizardContentTitle
        {
            get { return m_WizardContentTitle; }
            set { m_WizardContentTitle = value; }
        }

        public bool EnterPage(object initiator)
        {
            UiAreaGroup uiMyAreaGroup = initiator as UiAreaGroup;
            if (uiMyAreaGroup != null)
            {
                this.txtDeviceGroupName.Text = uiMyAreaGroup.FullName;
                this.txtDeviceGroupDesc.Text = uiMyAreaGroup.Description;
                // Only the first image entry is used; any further entries are ignored here.
                if (uiMyAreaGroup.GetAllImageInfo().Count != 0)
                {
                    byte[] image_bytes = uiMyAreaGroup.GetAllImageInfo()[0].Bitmap;
                    if (image_bytes != null)
                    {
                        try
                        {
                            // The bytes are stored before conversion, and any exception from the
                            // conversion is swallowed, so entering the page still succeeds.
                            this.m_MapImageData = image_bytes;
                            this.DeviceGroupMap = CommonUtility.BytesToBitmapImage(image_bytes);
                        }
                        catch { };
                    }
                }
            }
            
            // Returns true in every case, so a null or non-UiAreaGroup initiator just leaves the
            // fields as they were.
            return true;
        }

        public bool ExitPage(object dataAccepter)
        {
            // Trim is used only for this check, and the untrimmed text is what gets stored, so "
            // Hall " passes with its spaces kept while "   " is rejected.
            if (string.IsNullOrEmpty(this.txtDeviceGroupName.Text.Trim()))
            {
                UiMessageBox.ShowDialog("设备组名称不能为空！");
                // Returning false keeps the wizard on this page.
                return false;
            }

            UiAreaGroup uiDeviceGroup = dataAccepter as UiAreaGroup;
            if (uiDeviceGroup != null)
            {
                uiDeviceGroup.FullName = this.txtDeviceGroupName.Text;
                uiDeviceGroup.Description = this.txtDeviceGroupDesc.Text;
                try
                {
                    // Slot 0 is cleared first so that a cleared or absent map leaves the group
                    // with no image; exceptions from these calls are ignored.
                    uiDeviceGroup.ClearPhotoImage(0);
                    // Both checks matter because btnClear_Click nulls only DeviceGroupMap and
                    // leaves m_MapImageData set; the bitmap check is what makes a clear take
                    // effect.
                    if (this.DeviceGroupMap != null && m_MapImageData!=null )
                    {
                        uiDeviceGroup.SetPhotoImage(0,DateTime.Now, m_MapImageData);
                    }
                }
                catch
                {
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 浏览...按钮
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            UiOpenFileDialog uiOpenFile = new UiOpenFileDialog();
            uiOpenFile.Filter = WelneTro.Utility.MultiLanguage.MultiLanguageHelper.GetMultiLanguage("图片文件",this) + "(*.bmp;*.gif;*.jpg;*.png;*.wmf)|*.bmp;*.gif;*.jpg;*.png;*.wmf";
            uiOpenFile.PreviewImageVisibility = Visibility.Visible;
            uiOpenFile.PreviewImageAreaWidth = 250;
            // The callback runs when the dialog closes, and the file read is the dialog's
            // TempImagePath.
            uiOpenFile.ShowDialog((obj, args) =>
            {
                if (uiOpenFile.DialogResult == DialogResult.OK)
                {
                    string file_path = uiOpenFile.TempImagePath;
                    if (!string.IsNullOrWhiteSpace(file_path))
                    {
                        try
                        {
                            this.m_MapImageData = DeviceDataParse.GetImageBytes(file_path);
                            this.DeviceGroupMap = CommonUtility.BytesToBitmapImage(m_MapImageData);
                        }
                        catch
                        {
                            // Nulling the map here means ExitPage saves no image, even if
                            // m_MapImageData was already overwritten.
                            this.DeviceGroupMap = null;
                        }
                    }
                }
            }, false, false);
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Only the displayed map is cleared; see the check in ExitPage.
            this.DeviceGroupMap = null;
        }
      
    }
}
