/*
 * Dialog that edits a map text item's content, font family, size, bold, italic and colour, showing
 * each change in the txtValue preview box. Setup fills the font and size lists and copies the
 * item's current values into the controls. The selection, checkbox and colour handlers then
 * restyle the preview. On OK the item takes its family and size from the preview box rather than
 * from the lists, and its colour, bold and italic from their own controls; Cancel leaves the item
 * unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using VCom.Windows.Controls.Editor;
using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.MapCtrl;
using SyvoRo.Windows.Controls;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows.Controls;
using System.Windows.Markup;



namespace SyvoRo.MapControl
{
    /// <summary>
    /// MapTextSetWin.xaml 的交互逻辑
    /// </summary>
    public partial class MapTextSetWin : BasePopupDialog
    {
        /// <summary>
        /// Item being edited; only btnOk_Click writes to it.
        /// </summary>
        WelneTro.MapCtrl.MapCustomizeText m_MapText;
        public MapTextSetWin(MapCustomizeText mapText)
        {
            m_MapText = mapText;
            InitializeComponent();
            txtValue.Text = mapText.Text;
            init(mapText);
        }
        private void init(MapCustomizeText mapText)
        {
            // Each installed family is listed under its Chinese name when it has one, otherwise
            // under its Source string. Selecting an entry builds the preview's FontFamily from
            // that displayed text.
            var fonts = Fonts.SystemFontFamilies;

            foreach (FontFamily font in fonts)
            {
                string DisplayName;
                if (font.FamilyNames.TryGetValue(XmlLanguage.GetLanguage("zh-cn"), out DisplayName))
                {
                    cmbFont.Items.Add(new ComboBoxItem()
                    {

                        Content = DisplayName
                    });

                }
                else
                {
                    cmbFont.Items.Add(new ComboBoxItem()
                    {

                        Content = font.Source
                    });

                }

            }

            // Sizes 8 through 49, one per point.
            for (int i = 8; i < 50; i++)
            {
                cmbFontSize.Items.Add(new ComboBoxItem()
                {
                    Content = i,
                });
            }
            chkFontItalic.IsChecked = mapText.FontItalic;
            chkFontThick.IsChecked = mapText.FontThick;
            // A null family selects the first listed font instead.
            if (mapText.FontFamily != null)
            {
                cmbFont.Text = mapText.FontFamily;
            }
            else
            {
                this.cmbFont.SelectedIndex = 0;
            }
            cmbFontSize.Text = mapText.FontSize.ToString();
            // FontColor must be a SolidColorBrush or null, otherwise this cast throws.
            colSeleteFill.CurrentColor = (SolidColorBrush)mapText.FontColor;
            colSeleteFill.SelectedColorChanged += colSeleteFill_SelectedColorChanged;
            // The click handlers ignore their arguments, so calling them with null applies the
            // loaded bold and italic states to the preview.
            btnFontThick_Click(null, null);
            btnFontItalic_Click(null, null);
        }
       private  void  colSeleteFill_SelectedColorChanged(object sender, SyvoRo.Windows.Controls.DialogEventArgs e)
        {
            txtValue.Foreground = e.SelectedColor;
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Empty text is rejected with a localised message, and the dialog stays open with the
            // item unchanged.
            if (txtValue.Text == "" || txtValue.Text == null)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("MapTextSetWin.InputTextError", this));
                return;
            }

            m_MapText.FontColor = colSeleteFill.CurrentColor;
            m_MapText.FontItalic = chkFontItalic.IsChecked.Value;
            m_MapText.FontThick = chkFontThick.IsChecked.Value;
            // Family and size come from the preview, so they reflect the last list selection. The
            // size is truncated to int, e.g. 12.0 becomes 12.
            m_MapText.FontFamily = txtValue.FontFamily.ToString();
            m_MapText.Text = txtValue.Text == null ? "" : txtValue.Text;
            m_MapText.FontSize = (int)txtValue.FontSize;
            this.DialogResult = DialogResult.OK;
        }
        private void btnCanel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void btnFontThick_Click(object sender, RoutedEventArgs e)
        {
            if (chkFontThick.IsChecked.Value)
            {
                // The Black weight shows thick text in the preview; the value stored on OK is the
                // checkbox state, not the weight.
                txtValue.FontWeight = FontWeights.Black;
            }
            else
            {
                txtValue.FontWeight = FontWeights.Normal;
            }
        }

        private void btnFontItalic_Click(object sender, RoutedEventArgs e)
        {
            if (chkFontItalic.IsChecked.Value)
            {
                txtValue.FontStyle = FontStyles.Italic;
            }
            else
            {
                txtValue.FontStyle = FontStyles.Normal;
            }
        }

        private void cmbFont_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem cbi = cmbFont.SelectedItem as ComboBoxItem;

            if (cbi != null)
            {
                txtValue.FontFamily = new FontFamily(cbi.Content.ToString());

            }
        }

        private void cmbFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem cbi = cmbFontSize.SelectedItem as ComboBoxItem;
            if (cbi != null)
            {
                // Every entry holds an integer from 8 to 49, so int.Parse of its content succeeds.
                txtValue.FontSize = int.Parse(cbi.Content.ToString());

            }
        }

    }
}
