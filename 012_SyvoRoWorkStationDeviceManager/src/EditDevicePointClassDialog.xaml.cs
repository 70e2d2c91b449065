using System.Windows;
using VCom.Windows;
using WelneTro.UiObject;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// Edits a device point class's name and description; a null class makes a new one. After OK,
    /// CurrentDevicePointClass holds the class to add or save.
    /// </summary>
    public partial class EditDevicePointClassDialog : BasePopupDialog
    {
        public EditDevicePointClassDialog(UiDevicePointClass devicePointClass)
        {
            InitializeComponent();
            CurrentDevicePointClass = devicePointClass;
            if (devicePointClass != null)
            {
                txtName.Text = devicePointClass.FullName;
                txtDesc.Text = devicePointClass.Description;
            }
        }

        public UiDevicePointClass CurrentDevicePointClass { get; private set; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtName.Text.Trim()))
            {
                UiMessageBox.ShowDialog("名称不能为空！");
                return;
            }
            if (CurrentDevicePointClass == null)
            {
                CurrentDevicePointClass = UiNameObject.CreateObject(UiClassID.DevicePointClass) as UiDevicePointClass;
            }
            CurrentDevicePointClass.FullName = txtName.Text.Trim();
            CurrentDevicePointClass.Description = txtDesc.Text;
            DialogResult = VCom.Windows.DialogResult.OK;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = VCom.Windows.DialogResult.Cancel;
        }
    }
}
