/*
 * A dialog for setting text display options: font family, color, size, decimal precision, unit
 * text, left and top offsets, and a description. Each property setter writes a value into its
 * input control and into a backing field, so a caller can fill the form before showing it. The
 * property getters return only those backing fields, not the live control contents. The OK handler
 * validates the text boxes, copies every control's value into the fields and raises Finish(true).
 * Cancel raises Finish(false) and changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VCom.Windows;
using System.Windows.Markup;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// SetCharacterControl.xaml 的交互逻辑
    /// </summary>
    public partial class SetCharacterControl : BasePopupDialog
    {
        public SetCharacterControl()
        {
            InitializeComponent();

            // Every installed system font family becomes one combo item.
            ICollection<FontFamily> fonts = Fonts.SystemFontFamilies;
            string language;//为了让字体的名称语言是“当前语言”，如果为“中文”，就显示这种字体的中文名
            foreach (FontFamily f in fonts)
            {               
                // The lookup always uses the zh-cn name, whatever the UI language is; fonts
                // without a Chinese name fall back to their Source string.
                if (f.FamilyNames.TryGetValue(XmlLanguage.GetLanguage("zh-cn"), out language))
                {
                    ComboBoxItem comItem = new ComboBoxItem();
                    comItem.Content =language;
                    cbmFontfameily.Items.Add(comItem);
                }
                else
                {
                    ComboBoxItem comItem = new ComboBoxItem();
                    comItem.Content = f.Source;
                    cbmFontfameily.Items.Add(comItem);
                }
            }
            // Picking a color pushes it straight into FontColor, so the backing field changes
            // before OK is pressed.
            colSeleteFill.SelectedColorChanged += colSeleteFill_SelectedColorChanged;
        }

        /// <summary>
        /// 颜色选择后改变后的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void colSeleteFill_SelectedColorChanged(object sender, SyvoRo.Windows.Controls.DialogEventArgs e)
        {
            // Going through the FontColor setter also writes the color back into
            // colSeleteFill.CurrentColor.
            FontColor = e.SelectedColor;
        }


        /// <summary>
        /// 完成后得到的返回字符（用Font字体的类型,用FontColor字体的颜色,用FontSize 字体的大小）
        /// </summary>
        public event Action<Boolean> Finish;

        /// <summary>
        /// 确定按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Button_Click(object sender, RoutedEventArgs e)
        {
            // When nothing is subscribed to Finish, OK does nothing at all, not even validation.
            if (Finish != null)
            {
                int temp;
                // The size must be a whole number from 1 to 99, so "12.5", "0" and "100" all show
                // the error and keep the dialog open.
                if (!int.TryParse(txtFontSize.Text, out temp) || temp<=0||temp>99)
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetCharacterControl.SetFontSizeError", this));
                    return;//脱离函数，不再向下执行代码
                }
                int lTemp;
                // Precision allows -1 through 99, where -1 means all decimal places are shown.
                if (!int.TryParse(this.txtAcc.Text,out lTemp)||lTemp<-1||lTemp>99)//-1 可以显示所有小数位数
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetCharacterControl.SetPrecisionError", this));
                    return;//脱离函数，不再向下执行代码
                }
                double leftTemp;
                // The offsets accept decimals within -999 to 999 inclusive, e.g. 999.5 is rejected
                // and -999 passes.
                if (!double.TryParse(txtLeftStart.Text, out leftTemp)||leftTemp<-999||leftTemp>999)
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetCharacterControl.SetPushToLeftError", this));
                    return;//脱离函数，不再向下执行代码
                }
                double topTemp;
                if (!double.TryParse(txtTopStart.Text, out topTemp)||topTemp<-999||topTemp>999)
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetCharacterControl.SetPushToTopError", this));
                    return;//脱离函数，不再向下执行代码
                }
                
                // Fields are committed only after all four checks pass, so a rejected OK leaves
                // every field as it was. The fields are assigned directly, bypassing the setters,
                // so the controls are not rewritten. Font takes the combo's display text, which is
                // the Chinese name when the font has one.
                m_Font = cbmFontfameily.Text;
                // The committed color is read from the picker's CurrentColor, not from
                // m_FontColor.
                m_FontColor = colSeleteFill.CurrentColor;
                m_FontSize = temp;
                m_AccuracyMedian = lTemp;
                m_UnitValue = txtUnit.Text;
                m_StartLeft = leftTemp;
                m_StartTop = topTemp;
                m_Description = txtDescription.Text;
                Finish(true);
            }
        }

        private string m_Font;
        /// <summary>
        /// Setting Font sets the combo text; a name that matches no item's text does not select an
        /// item.
        /// </summary>
        public string Font
        {
            get { return m_Font; }
            set 
            {
                m_Font = value;
                this.cbmFontfameily.Text = value;
            }
        }

        private SolidColorBrush m_FontColor;
        public SolidColorBrush FontColor
        {
            get 
            {
                return m_FontColor;
            }
            set 
            {
                this.colSeleteFill.CurrentColor = value;
                m_FontColor = value;    
            }
        }

        private int m_FontSize;
        public int FontSize
        {
            get 
            {
                return m_FontSize;
            }
            set 
            {
                this.txtFontSize.Text = value.ToString();
                m_FontSize = value;
            }
        }

        private int m_AccuracyMedian;
        /// <summary>
        /// The value goes to txtAcc as text, and it is checked against the -1 to 99 range only when
        /// OK is pressed.
        /// </summary>
        public int AccuracyMedian 
        {
            get { return m_AccuracyMedian; }
            set 
            {
                txtAcc.Text = value.ToString();
                m_AccuracyMedian = value;
            }
        }

        private string m_UnitValue;
        public string UnitValue 
        {
            get { return m_UnitValue; }
            set 
            {
                txtUnit.Text = value;
                m_UnitValue = value ;
            }
        }

        private double m_StartLeft;
        /// <summary>
        /// The setter writes value.ToString() into the text box, which OK later parses with
        /// double.TryParse.
        /// </summary>
        public double StartLeft 
        {
            get { return m_StartLeft; }
            set 
            {
                this.txtLeftStart.Text = value.ToString();
                m_StartLeft = value;
            }
        }

        private double m_StartTop;
        public double StartTop
        {
            get { return m_StartTop; }
            set 
            {
                this.txtTopStart.Text = value.ToString();
                m_StartTop = value;
            }
        }

        private string m_Description;
        public string Description
        {
            get { return m_Description; }
            set
            {
                this.txtDescription.Text = value;
                m_Description = value;
            }
        }
      /// <summary>
        /// 取消按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Cancel raises Finish(false) without validating or touching any fields.
            if (Finish != null)
            {
                Finish(false);
            }
        }
    }
}
