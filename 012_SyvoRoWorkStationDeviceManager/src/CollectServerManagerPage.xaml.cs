/*
 * Wizard page that loads a collection server's name, description and machine code into three text
 * boxes, then writes them back when the page is left. ExitPage checks the name and the 32-digit
 * machine code before it writes anything to the accepter. A refused exit therefore leaves the
 * server object untouched. The machine code is text on the page and 16 bytes on the server object.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.UiObject;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// The page of CollectServerManagerDialog: a collection server's name, machine code (32 hex
    /// digits, the code its service reports) and description.
    /// </summary>
    public partial class CollectServerManagerPage : UserControl, IWizardContent
    {
        public CollectServerManagerPage()
        {
            InitializeComponent();
        }

        public string WizardContentTitle { get; set; }

        public bool EnterPage(object initiator)
        {
            UiModbusCollectServer collectServer = initiator as UiModbusCollectServer;
            // A null initiator, or one that is not a collection server, leaves the boxes as they
            // are, and the page still opens.
            if (collectServer != null)
            {
                this.txtName.Text = collectServer.FullName;
                this.txtDesc.Text = collectServer.Description;
                this.txtMachineCode.Text = collectServer.StringMachineCode;
            }
            return true;
        }

        public bool ExitPage(object dataAccepter)
        {
            if (string.IsNullOrEmpty(this.txtName.Text.Trim()))
            {
                UiMessageBox.ShowDialog("名称不能为空！");
                return false;
            }
            string machineCode = this.txtMachineCode.Text.Trim();
            // The check runs on the trimmed text, so leading or trailing spaces are accepted and
            // dropped.
            if (!Regex.IsMatch(machineCode, "^[0-9a-fA-F]{32}$"))
            {
                UiMessageBox.ShowDialog("机器码必须是32位十六进制数！");
                return false;
            }
            UiModbusCollectServer collectServer = dataAccepter as UiModbusCollectServer;
            if (collectServer != null)
            {
                // The name is stored as typed; only the emptiness check trims it.
                collectServer.FullName = this.txtName.Text;
                collectServer.Description = this.txtDesc.Text;
                byte[] code = new byte[16];
                for (int i = 0; i < code.Length; i++)
                {
                    // Each pair of digits becomes one byte, first pair first: "0aFF…" gives
                    // code[0] = 10 and code[1] = 255. The regex check above guarantees exactly 32
                    // hex digits, so all 16 substrings and conversions succeed.
                    code[i] = Convert.ToByte(machineCode.Substring(i * 2, 2), 16);
                }
                collectServer.MachineCode = code;
            }
            return true;
        }
    }
}
