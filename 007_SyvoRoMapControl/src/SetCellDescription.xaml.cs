/*
 * A popup for editing a cell's description text. CellDescription reads and writes the text box
 * directly, and the two buttons raise Finish with true or false before closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.UiMessageCommonStruct;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// SetCellDescription.xaml 的交互逻辑
    /// </summary>
    public partial class SetCellDescription : BasePopupDialog
    {
        public SetCellDescription()
        {
            InitializeComponent();
        }

        public string CellDescription
        {
            set
            {
                this.txtDescription.Text = value;
            }
            get
            {
                return this.txtDescription.Text;
            }
        }

        public event Action<bool> Finish;

        /// <summary>
        /// Finish runs before Close, so a handler can still read CellDescription while the dialog
        /// is open.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (Finish != null)
            {
                Finish(true);
            }
            this.Close();
        }

        /// <summary>
        /// Cancel also raises Finish, with false, so listeners learn of every way the dialog ends
        /// through its buttons.
        /// </summary>
        private void btnCannel_Click(object sender, RoutedEventArgs e)
        {
            if (Finish != null)
                Finish(false);
            this.Close();
        }

    }
    
}
