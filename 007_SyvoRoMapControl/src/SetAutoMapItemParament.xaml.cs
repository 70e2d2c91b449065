/*
 * Dialog that edits a MapAutoArrangementItem: its column count, its four item spacings and one
 * image per SeatStateEnum value. The constructor copies the item's current values into the
 * controls and fills the state combo box. The combo's selected index is the key for every image,
 * both when a file is bound and when a preview is shown. OK validates the inputs, writes them
 * back, redraws the item and closes. When the item already has an image buffer, the dialog edits
 * that same dictionary object, so bound images land in it at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using VCom.Windows;
using VCom.Windows.Controls.Editor;
using VCom.Windows.SystemDialogControl;
using System.IO;
using WelneTro.MapCtrl;
using WelneTro.Utility.MultiLanguage;
using SyvoRo.MapControl;
using WelneTro.UiObject;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// SetAutoMapItemParament.xaml 的交互逻辑
    /// </summary>
    public partial class SetAutoMapItemParament : BasePopupDialog
    {
        private MapAutoArrangementItem m_MapAutoArray = null;
        private Dictionary<int,BitmapImage > m_dicValueImage=null;
        private int m_EnumCount = 0;

        /// <param name="autoItem">自动排布控件</param>
        public SetAutoMapItemParament(MapAutoArrangementItem autoItem)
        {
            // With a null item the constructor returns before InitializeComponent, so no controls
            // exist and every field keeps its initial value.
            if (autoItem == null)
            {
                return;
            }
            InitializeComponent();
            m_MapAutoArray = autoItem;
            m_dicValueImage = autoItem.DicStatusImageBuffer ;
            if (m_dicValueImage == null)
            {
                m_dicValueImage = new Dictionary<int, BitmapImage>();
            }

            // Int32.MaxValue in ColumCount is the auto-column setting; it checks the box and locks
            // the text box, which still shows the number.
            if (autoItem.ColumCount == Int32.MaxValue)
            {
                txtColumCount.IsEnabled = false;
                this.chkAutoColumn.IsChecked = true;
            }
            txtColumCount.Text = autoItem.ColumCount.ToString ();
            txtLeftValue.Text = autoItem.ItemSpacing.Left.ToString();
            txtRightValue.Text = autoItem.ItemSpacing.Right.ToString();
            txtTopValue.Text = autoItem.ItemSpacing.Top.ToString();
            txtButtomValue.Text = autoItem.ItemSpacing.Buttom.ToString();
            // Enum.GetValues returns values in order of their underlying numbers, so combo index i
            // is the i-th state; m_EnumCount is how many images OK requires.
            Array enumArray = Enum.GetValues(typeof(SeatStateEnum));
            this.m_EnumCount = enumArray.Length;
            Type enumOte = typeof(SeatStateEnum);
            foreach (Object item in enumArray)
            {
                // The localization key is the enum's full type name, a dot, then the value name.
                this.cmbSeatState.Items.Add(MultiLanguageHelper.GetMultiLanguage(enumOte.ToString() + "." + item.ToString()));
            }
        }

        /// <summary>
        /// 设置绑定图片号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSetBindingImage_Click(object sender, RoutedEventArgs e)
        {
            // A negative index means no state is selected yet, so there is no key to bind an image
            // to.
            int index = this.cmbSeatState.SelectedIndex;
            if (index < 0)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetAutoMapItemParament.SelectStatus", this));
                return;
            }
            UiOpenFileDialog openDialog = new UiOpenFileDialog();
            openDialog.Filter = MultiLanguageHelper.GetMultiLanguage("SetAutoMapItemParament.ImageFile",this)
                + "(*.bmp;*.gif;*.jpg;*.png;*.wmf)|*.bmp;*.gif;*.jpg;*.png;*.wmf";
            openDialog.PreviewImageVisibility = Visibility.Visible;
            openDialog.PreviewImageAreaWidth = 250;

            // ShowDialog takes a callback that runs after the file dialog closes; the image is
            // only loaded on OK with a non-empty file name.
            openDialog.ShowDialog((obj, even) =>
            {
                if (openDialog.DialogResult == DialogResult.OK && !string.IsNullOrEmpty(openDialog.FileName))
                {
                    try
                    {
                        // The bytes come from the dialog's TempImagePath, not from FileName, and
                        // are read fully into a MemoryStream that backs the image.
                        FileStream fs = File.Open(openDialog.TempImagePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                        byte[] file_buf = new byte[fs.Length];
                        fs.Read(file_buf, 0, file_buf.Length);
                        BitmapImage image;
                        image = new BitmapImage();
                        // OnLoad makes the image decode everything at EndInit, so it no longer
                        // needs its stream once it is built.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.BeginInit();
                        image.StreamSource = new MemoryStream(file_buf);
                        image.EndInit();
                        // Binding again for the same state replaces the earlier image, keeping one
                        // entry per index.
                        if (m_dicValueImage.ContainsKey(cmbSeatState.SelectedIndex) ==true)
                        {
                            m_dicValueImage.Remove(cmbSeatState.SelectedIndex);
                            m_dicValueImage.Add(cmbSeatState.SelectedIndex, image);
                        }
                        else
                        {
                            m_dicValueImage.Add(cmbSeatState.SelectedIndex, image);
                        }
                        imgSet.Source = image;
                        fs.Close();
                    }
                    catch (Exception excepion)
                    {
                        // Any failure in opening, reading or decoding is shown to the user; the
                        // dictionary and the preview stay unchanged.
                        UiMessageBox.ShowDialog(excepion.Message);
                    }
                }
            }, false, false);
        }

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            #region 验证

            int nValue;
            // An empty, "0" or non-integer count is rejected only when auto column is off; with it
            // on, the text holds Int32.MaxValue.
            if (txtColumCount.Text == "" || txtColumCount.Text =="0" || !int.TryParse(txtColumCount.Text, out nValue))
            {
                if (!(bool)this.chkAutoColumn.IsChecked)
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetAutoMapItemParament.ColumnCountError",this));
                    return;
                }
            }
            double dValue;
            // Each spacing must parse as a double from 0 to 99 inclusive, e.g. "99.5" or "-1" is
            // refused.
            if (txtLeftValue.Text == "" || !double.TryParse(txtLeftValue.Text, out dValue) || dValue < 0 || dValue > 99)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetAutoMapItemParament.LeftSpaceError",this));
                return;
            }
            if (txtRightValue.Text == "" || !double.TryParse(txtRightValue.Text, out dValue) || dValue < 0 || dValue > 99)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetAutoMapItemParament.RightSpaceError",this));
                return;
            }
            if (txtTopValue.Text == "" || !double.TryParse(txtTopValue.Text, out dValue) || dValue < 0 || dValue > 99)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetAutoMapItemParament.TopSpaceError",this));
                return;
            }
            if (txtButtomValue.Text == "" || !double.TryParse(txtButtomValue.Text, out dValue) || dValue < 0 || dValue > 99)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetAutoMapItemParament.ButtomSpaceError",this));
                return;
            }
            // Every state needs an image: with four states and three bound, the dialog refuses to
            // save.
            if (this.m_EnumCount > this.m_dicValueImage.Count)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetAutoMapItemParament.StutasImageRelevance", this));
                return;
            }
            #endregion
            // The values are parsed again here; the checks above ensure these parses succeed for
            // the spacings.
            m_MapAutoArray.ColumCount = int.Parse (txtColumCount.Text);
            AutoArrangementSpacing space = default(AutoArrangementSpacing);
            space.Left = double.Parse(txtLeftValue.Text);
            space.Right = double.Parse(txtRightValue.Text);
            space.Top = double.Parse(txtTopValue.Text);
            space.Buttom = double.Parse(txtButtomValue.Text);
            m_MapAutoArray.ItemSpacing = space;
            m_MapAutoArray.DicStatusImageBuffer = this.m_dicValueImage;
            // The redraw comes after all properties are set, so the layout uses the new count,
            // spacing and images.
            m_MapAutoArray.ReDrawAllItem();
            this.Close();
        }

        private void btnCanel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 值状态选项变化时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbSeatState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the state shows its bound image, or clears the preview when none is bound.
            int nIndex = this.cmbSeatState.SelectedIndex;
            if (nIndex >= 0)
            {
                BitmapImage bImage = null;
                if (this.m_dicValueImage.TryGetValue(nIndex,out bImage) == true)
                {
                    BitmapImage im = bImage;
                    imgSet.Source = im;
                }
                else
                {
                    imgSet.Source = null;
                }
            }
        }
        /// <summary>
        /// 自动调整列数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)this.chkAutoColumn.IsChecked)
            {
                // Checking the box writes Int32.MaxValue to the item at once, before OK;
                // unchecking only unlocks the text box, which still shows that number.
                txtColumCount.Text = Int32.MaxValue.ToString();
                txtColumCount.IsEnabled = false;
                m_MapAutoArray.ColumCount = Int32.MaxValue;
            }
            else
            {
                txtColumCount.IsEnabled = true;
            }
        }
    }
}
