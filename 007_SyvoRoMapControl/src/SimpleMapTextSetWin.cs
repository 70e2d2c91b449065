using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using SyvoRo.Windows.Controls;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 批量设置文本参数：字体、字号、粗体、斜体和颜色，不含文字本身
    /// </summary>
    public class SimpleMapTextSetWin : BasePopupDialog
    {
        private ComboBox m_cmbFont = new ComboBox();
        private ComboBox m_cmbFontSize = new ComboBox();
        private CheckBox m_chkFontThick = new CheckBox() { Content = MultiLanguageHelper.GetMultiLanguage("SimpleMapTextSetWin.Bold"), Margin = new Thickness(0, 0, 10, 0) };
        private CheckBox m_chkFontItalic = new CheckBox() { Content = MultiLanguageHelper.GetMultiLanguage("SimpleMapTextSetWin.Italic") };
        private ColorPickerControlView m_colFont = new ColorPickerControlView();

        public SimpleMapTextSetWin()
        {
            this.Width = 320;
            this.Height = 240;
            foreach (FontFamily font in Fonts.SystemFontFamilies)
            {
                string displayName;
                if (!font.FamilyNames.TryGetValue(XmlLanguage.GetLanguage("zh-cn"), out displayName))
                {
                    displayName = font.Source;
                }
                m_cmbFont.Items.Add(displayName);
            }
            for (int i = 8; i < 50; i++)
            {
                m_cmbFontSize.Items.Add(i.ToString());
            }
            m_cmbFont.SelectedIndex = 0;
            m_cmbFontSize.SelectedItem = "9";
            m_colFont.CurrentColor = new SolidColorBrush(Colors.Black);

            Grid grid = new Grid() { Margin = new Thickness(10) };
            for (int i = 0; i < 5; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            }
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            AddRow(grid, 0, MultiLanguageHelper.GetMultiLanguage("SimpleMapTextSetWin.Font"), m_cmbFont);
            AddRow(grid, 1, MultiLanguageHelper.GetMultiLanguage("SimpleMapTextSetWin.FontSize"), m_cmbFontSize);
            StackPanel style = new StackPanel() { Orientation = Orientation.Horizontal };
            style.Children.Add(m_chkFontThick);
            style.Children.Add(m_chkFontItalic);
            AddRow(grid, 2, "", style);
            AddRow(grid, 3, MultiLanguageHelper.GetMultiLanguage("SimpleMapTextSetWin.Color"), m_colFont);

            Button btnOk = new Button() { Content = MultiLanguageHelper.GetMultiLanguage("Common.OK"), Width = 75, Margin = new Thickness(5) };
            btnOk.Click += (sender, e) => { this.DialogResult = DialogResult.OK; };
            Button btnCancel = new Button() { Content = MultiLanguageHelper.GetMultiLanguage("Common.Cancel"), Width = 75, Margin = new Thickness(5) };
            btnCancel.Click += (sender, e) => { this.DialogResult = DialogResult.Cancel; };
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnOk);
            buttons.Children.Add(btnCancel);
            Grid.SetRow(buttons, 4);
            Grid.SetColumnSpan(buttons, 2);
            grid.Children.Add(buttons);
            this.Content = grid;
        }

        private static void AddRow(Grid grid, int row, string label, FrameworkElement element)
        {
            TextBlock text = new TextBlock() { Text = label, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(5) };
            Grid.SetRow(text, row);
            grid.Children.Add(text);
            element.Margin = new Thickness(5);
            Grid.SetRow(element, row);
            Grid.SetColumn(element, 1);
            grid.Children.Add(element);
        }

        /// <summary>
        /// 字体颜色
        /// </summary>
        public Brush FontColor
        {
            get { return m_colFont.CurrentColor; }
        }

        /// <summary>
        /// 字体名称
        /// </summary>
        public new string FontStyle
        {
            get { return m_cmbFont.SelectedItem as string; }
        }

        /// <summary>
        /// 字号
        /// </summary>
        public new string FontSize
        {
            get { return m_cmbFontSize.SelectedItem as string ?? "9"; }
        }

        public bool FontThick
        {
            get { return m_chkFontThick.IsChecked == true; }
        }

        public bool FontItalic
        {
            get { return m_chkFontItalic.IsChecked == true; }
        }
    }
}
