using System;
using System.Collections.Generic;
using System.Windows;
using VCom.Windows;

namespace SyvoRo.WorkStation.DeviceManager.Dialog
{
    /// <summary>
    /// Finds devices in the tree by name, IP or MAC: each click hands the field and the key to
    /// m_FindTVFocus, which focuses the next match.
    /// </summary>
    public partial class SearchDeviceDialog : BasePopupDialog
    {
        /// <summary>
        /// Called with the chosen field and the key on each search.
        /// </summary>
        public Action<SearchType, string> m_FindTVFocus;

        public SearchDeviceDialog()
        {
            InitializeComponent();
            this.Width = 360;
            this.Height = 150;
            this.Header = "查找设备";
            cmbSearchType.DisplayMemberPath = "Value";
            cmbSearchType.SelectedValuePath = "Key";
            cmbSearchType.ItemsSource = new List<KeyValuePair<SearchType, string>>
            {
                new KeyValuePair<SearchType, string>(SearchType.DName, "设备名"),
                new KeyValuePair<SearchType, string>(SearchType.IP, "IP"),
                new KeyValuePair<SearchType, string>(SearchType.MAC, "MAC"),
            };
            cmbSearchType.SelectedIndex = 0;
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtSearchKey.Text) || m_FindTVFocus == null)
            {
                return;
            }
            m_FindTVFocus((SearchType)cmbSearchType.SelectedValue, txtSearchKey.Text.Trim());
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
