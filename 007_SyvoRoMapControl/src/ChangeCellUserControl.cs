/*
 * Popup dialog that lists file names added by the caller and offers OK and Cancel. OK, Cancel and
 * a double-click on the list all end in Finish. Finish records the outcome in IsFinsh and
 * DialogResult and then calls ClickHandel, after which the caller can read SeleFileName.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 选择要替换成的单元文件（CustomizeCell 目录下的 .cell 文件名）
    /// </summary>
    public class ChangeCellUserControl : BasePopupDialog
    {
        private ListBox m_lstFiles = new ListBox();

        public ChangeCellUserControl()
        {
            m_lstFiles.Margin = new Thickness(10);
            // A double-click counts as OK only when an item is selected. Double-clicking with
            // nothing selected ends the dialog as cancelled.
            m_lstFiles.MouseDoubleClick += (sender, e) => Finish(m_lstFiles.SelectedItem != null);

            Button btnOk = new Button() { Content = MultiLanguageHelper.GetMultiLanguage("Common.OK"), Width = 75, Margin = new Thickness(5) };
            // OK finishes even when nothing is selected, so SeleFileName can be null while IsFinsh
            // is true.
            btnOk.Click += (sender, e) => Finish(true);
            Button btnCancel = new Button() { Content = MultiLanguageHelper.GetMultiLanguage("Common.Cancel"), Width = 75, Margin = new Thickness(5) };
            btnCancel.Click += (sender, e) => Finish(false);
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnOk);
            buttons.Children.Add(btnCancel);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            // The list is added after the bottom-docked buttons, so as the last DockPanel child it
            // fills the remaining space.
            panel.Children.Add(m_lstFiles);
            this.Content = panel;
        }

        /// <summary>
        /// 选择结束（确定或取消）时调用
        /// </summary>
        public Action ClickHandel { get; set; }

        /// <summary>
        /// 是否按确定结束
        /// </summary>
        public bool IsFinsh { get; private set; }

        /// <summary>
        /// 选中的文件名（不含路径和扩展名）
        /// </summary>
        public string SeleFileName
        {
            // Returns null when nothing is selected.
            get { return m_lstFiles.SelectedItem as string; }
        }

        /// <summary>
        /// 添加一个可选的文件名
        /// </summary>
        public void AddFileNameItem(string fileName)
        {
            m_lstFiles.Items.Add(fileName);
        }

        private void Finish(bool isOk)
        {
            // The result is stored before the callback runs, so ClickHandel already sees IsFinsh
            // and DialogResult.
            IsFinsh = isOk;
            this.DialogResult = isOk ? DialogResult.OK : DialogResult.Cancel;
            if (ClickHandel != null)
            {
                ClickHandel();
            }
        }
    }
}
