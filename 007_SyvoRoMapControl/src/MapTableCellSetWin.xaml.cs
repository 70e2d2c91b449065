/*
 * A dialog that edits a map table cell's text and font. The constructor fills the text box from
 * the cell, then init lists the system fonts and sizes and copies the cell's style into the
 * controls. The text box acts as a live preview that each control updates. OK writes the color,
 * style flags, the preview's font family and size, and the text back to the cell and returns Yes;
 * Cancel returns No.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using SyvoRo.Windows.Controls;
using WelneTro.MapCtrl;
using WelneTro.Services;
using VCom.Windows;
using VCom.Windows.Dialog;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// MapTableCellSetWin.xaml 的交互逻辑
    /// </summary>
    public partial class MapTableCellSetWin : BasePopupDialog
    {
        /// <summary>
        /// 保存图层信息
        /// </summary>
        private MapTableCell m_MapTableCell;


        /// <summary>
        /// 设置属性
        /// </summary>
        /// <param name="mapcell"></param>
        public MapTableCellSetWin(MapTableCell mapcell)
        {
            m_MapTableCell = mapcell;

            // The named controls used below exist only after InitializeComponent has run.
            InitializeComponent();
            txtValue.Text = mapcell.Content;
            init(mapcell);

        }

        private void init(MapTableCell mapCell)
        {
            var familyfont = Fonts.SystemFontFamilies;

            foreach (var vfont in familyfont)
            {
                string name = "";
                // Uses the font's zh-cn family name when it has one, otherwise its Source. This
                // list text is what cmbFont_SelectionChanged later passes to new FontFamily.
                if (vfont.FamilyNames.TryGetValue(XmlLanguage.GetLanguage("zh-cn"), out name))
                {
                    cmbFont.Items.Add(new ComboBoxItem() { Content = name });
                }
                else
                {
                    cmbFont.Items.Add(new ComboBoxItem() { Content = vfont.Source });
                }

            }

            // Offers sizes 8 through 49.
            for (int i = 8; i < 50; i++)
            {
                cmbFontSize.Items.Add(new ComboBoxItem() { Content = i });
            }


            chkFontItalic.IsChecked = mapCell.FontItalic;
            chkFontThick.IsChecked = mapCell.FontThick;

            if (mapCell.ConentFontFamily != null)
            {
                cmbFont.Text = mapCell.ConentFontFamily;

            }
            else
            {
                // With no stored family, the first listed font is selected.
                cmbFont.SelectedIndex = 0;
            }
            cmbFontSize.Text = mapCell.FontSize.ToString();

            // This is an explicit cast, so a FontColor that is not a SolidColorBrush throws here.
            colSeleteFill.CurrentColor = (SolidColorBrush)mapCell.FontColor;
            colSeleteFill.SelectedColorChanged += colSeleteFill_SelectedColorChanged;
            // Called directly with null arguments to apply the initial check-box state to the
            // preview; neither handler reads its arguments.
            btnFontThick_Click(null, null);
            btnFontItalic_Click(null, null);

        }

        private void colSeleteFill_SelectedColorChanged(object sender, DialogEventArgs e)
        {
            txtValue.Foreground = e.SelectedColor;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            
            m_MapTableCell.FontColor = colSeleteFill.CurrentColor;
            m_MapTableCell.FontItalic = chkFontItalic.IsChecked.Value;
            m_MapTableCell.FontThick = chkFontThick.IsChecked.Value;
            // Family and size are read from the preview box, so they reflect the last combo
            // selections. The size is truncated to an int.
            m_MapTableCell.ConentFontFamily = txtValue.FontFamily.ToString();
            m_MapTableCell.Content = txtValue.Text == null ? "" : txtValue.Text;
            m_MapTableCell.FontSize = (int)txtValue.FontSize;
            this.DialogResult = VCom.Windows.DialogResult.Yes;
        }

        private void btnCanel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult =VCom.Windows.DialogResult.No;
        }

        private void btnFontThick_Click(object sender, RoutedEventArgs e)
        {
            if (chkFontThick.IsChecked.Value)
            {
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
            ComboBoxItem vItem = cmbFont.SelectedItem as ComboBoxItem;
            if (vItem != null)
            {
                txtValue.FontFamily = new FontFamily(vItem.Content.ToString());
            }
        }

        private void cmbFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem vItem = cmbFontSize.SelectedItem as ComboBoxItem;
            if (vItem != null)
            {
                // The items hold ints, so the content round-trips through its string form.
                txtValue.FontSize = int.Parse(vItem.Content.ToString());
            }
        }

       
    }
}
