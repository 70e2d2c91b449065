/*
 * Dialog that collects a destination host's IP address, port, minimum ID, maximum ID and ID
 * offset, stored in dependency properties. Passing a DestinationHostInfo copies its values in and
 * switches the header to edit mode; passing null leaves the defaults and uses the add header. The
 * OK handler runs the checks in a fixed order, shows a message and keeps the dialog open on the
 * first failure, and sets DialogResult.OK only when every check passes.
 */
using System.Windows;
using VCom.Windows;
using VCom.Windows.Controls.Editor;

namespace SyvoRo.Common.DeviceSettingAbout
{
    public partial class EditDestinationHostDialog : BasePopupDialog
    {
        /// <summary>
        /// The defaults are an empty IP and zeros, so an untouched new entry fails the IP and port
        /// checks.
        /// </summary>
        public static readonly DependencyProperty DestinationHostIPAddrProperty = DependencyProperty.Register("DestinationHostIPAddr", typeof(string)
            , typeof(EditDestinationHostDialog), new UIPropertyMetadata(""));

        public static readonly DependencyProperty DestinationHostPortProperty = DependencyProperty.Register("DestinationHostPort", typeof(int)
            , typeof(EditDestinationHostDialog), new UIPropertyMetadata(0));

        public static readonly DependencyProperty DestinationHostMinIdProperty = DependencyProperty.Register("DestinationHostMinId", typeof(int)
            , typeof(EditDestinationHostDialog), new UIPropertyMetadata(0));

        public static readonly DependencyProperty DestinationHostMaxIdProperty = DependencyProperty.Register("DestinationHostMaxId", typeof(int)
            , typeof(EditDestinationHostDialog), new UIPropertyMetadata(0));

        /// <summary>
        /// The ID offset is validated only against its upper limit in btnOK_Click.
        /// </summary>
        public static readonly DependencyProperty DestinationHostIdOffSetProperty = DependencyProperty.Register("DestinationHostIdOffSet", typeof(int)
           , typeof(EditDestinationHostDialog), new UIPropertyMetadata(0));

        public string DestinationHostIPAddr
        {
            get
            {
                return (string)GetValue(DestinationHostIPAddrProperty);
            }
            set
            {
                SetValue(DestinationHostIPAddrProperty, value);
            }
        }

        public int DestinationHostPort
        {
            get
            {
                return (int)GetValue(DestinationHostPortProperty);
            }
            set
            {
                SetValue(DestinationHostPortProperty, value);
            }
        }

        public int DestinationHostMinId
        {
            get
            {
                return (int)GetValue(DestinationHostMinIdProperty);
            }
            set
            {
                SetValue(DestinationHostMinIdProperty, value);
            }
        }

        public int DestinationHostMaxId
        {
            get
            {
                return (int)GetValue(DestinationHostMaxIdProperty);
            }
            set
            {
                SetValue(DestinationHostMaxIdProperty, value);
            }
        }

        public int DestinationHostIdOffSet
        {
            get
            {
                return (int)GetValue(DestinationHostIdOffSetProperty);
            }
            set
            {
                SetValue(DestinationHostIdOffSetProperty, value);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="info">编辑时使用的目标主机信息，添加时传null</param>
        public EditDestinationHostDialog(DestinationHostInfo info = null)
        {
            // The size is fixed at 400 by 310 after the XAML is loaded.
            InitializeComponent();
            this.Width = 400;
            this.Height = 310;
            // A null info means add mode, and the properties keep their registered defaults.
            if (info != null)
            {
                DestinationHostIPAddr = info.DestinationHostIPAddr;
                DestinationHostPort = info.DestinationHostPort;
                DestinationHostMinId = info.DestinationHostMinId;
                DestinationHostMaxId = info.DestinationHostMaxId;
                DestinationHostIdOffSet = info.DestinationHostIdOffSet;
                this.Header = "编辑目标主机";
            }
            else
            {
                this.Header = "添加目标主机";
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // txtIP.Verify decides whether the IP string is acceptable; on failure, a message is
            // shown and the dialog stays open.
            if (!txtIP.Verify(DestinationHostIPAddr))
            {
                UiMessageBox.ShowDialog("目标主机IP地址输入不正确!", null);
                return;
            }
            // Emptiness is checked on the text box text, because the int property cannot represent
            // an empty entry.
            if (string.IsNullOrWhiteSpace(txtPort.Text))
            {
                UiMessageBox.ShowDialog("目标主机端口号不能为空!", null);
                return;
            }
            // Accepts ports from 1 to 65535; for example, the default 0 is rejected here.
            if (DestinationHostPort < 1 || DestinationHostPort > 65535)
            {
                UiMessageBox.ShowDialog("目标主机端口号错误，范围：1～65535", null);
                return;
            }
            if (string.IsNullOrWhiteSpace(txtMinId.Text))
            {
                UiMessageBox.ShowDialog("目标主机最小ID不能为空!", null);
                return;
            }
            // Only the upper limit of 254 is tested for the minimum ID.
            if (DestinationHostMinId > 254)
            {
                UiMessageBox.ShowDialog("目标主机最小ID错误，范围：0～254", null);
                return;
            }
            if (string.IsNullOrWhiteSpace(txtMaxId.Text))
            {
                UiMessageBox.ShowDialog("目标主机最大ID不能为空!", null);
                return;
            }
            if (DestinationHostMaxId > 254)
            {
                UiMessageBox.ShowDialog("目标主机最大ID错误，范围：0～254", null);
                return;
            }
            // Equal minimum and maximum IDs pass this check, which allows a range of a single ID.
            if (DestinationHostMaxId < DestinationHostMinId)
            {
                UiMessageBox.ShowDialog("目标主机最大ID不能小于最小ID", null);
                return;
            }
            if (DestinationHostIdOffSet > 254)
            {
                UiMessageBox.ShowDialog("目标主机ID偏移错误，范围：0～254", null);
                return;
            }
            // Reached only after every check above has passed.
            base.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel sets the result without running any of the checks.
            base.DialogResult = DialogResult.Cancel;
        }
    }
}
