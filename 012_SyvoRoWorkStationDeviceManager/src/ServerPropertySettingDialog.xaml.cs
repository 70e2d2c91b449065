/*
 * Edits a server's alarm and record settings, name, server number and machine code, then sends
 * them either as new equipment or as a property change. The caller sets UiServer,
 * ContainerIdentity and IsTopServer before showing the dialog. They are read once when it loads,
 * filling the bound fields and the settings control. On OK the inputs are validated in order,
 * written back into the same UiServer object and sent through Communicator, and the dialog closes
 * only from the reply callback. GetStrServerID and GetServerID convert between the dotted server
 * number and its integer form, and they are inverses on valid four-part input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiObject;
using System.Windows;
using VCom.Windows;
using VCom.Windows.Common;
using WelneTro.Common;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiMessageWorkStationStruct;

namespace SyvoRo.WorkStation.DeviceManager
{
    public partial class ServerPropertySettingDialog : BasePopupDialogWithComm
    {
        #region 依赖项

        /// <summary>
        /// 服务器名称依赖项
        /// </summary>
        public static readonly DependencyProperty ServerNameProperty =
            DependencyProperty.Register("ServerName", typeof(string), typeof(ServerPropertySettingDialog),
            new UIPropertyMetadata(""));

        /// <summary>
        /// 服务器ID依赖项
        /// </summary>
        public static readonly DependencyProperty StrServerIDProperty =
            DependencyProperty.Register("StrServerID", typeof(string), typeof(ServerPropertySettingDialog),
            new UIPropertyMetadata("1.0.0.0"));

        /// <summary>
        /// 服务器ID依赖项，该属性为StrServerID的int型
        /// </summary>
        public static readonly DependencyProperty ServerIDProperty =
            DependencyProperty.Register("ServerID", typeof(int), typeof(ServerPropertySettingDialog),
            new UIPropertyMetadata(1));

        /// <summary>
        /// No default is registered, so this holds null until Loaded copies the server's machine
        /// code into it.
        /// </summary>
        public static readonly DependencyProperty MachineCodeProperty =
            DependencyProperty.Register("MachineCode", typeof(string), typeof(ServerPropertySettingDialog));

        /// <summary>
        /// 是否使用依赖项
        /// </summary>
        public static readonly DependencyProperty ServerNameVisibilityProperty =
            DependencyProperty.Register("ServerNameVisibility", typeof(Visibility), typeof(ServerPropertySettingDialog),
            new UIPropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty MachineCodeVisibilityProperty =
            DependencyProperty.Register("MachineCodeVisibility", typeof(Visibility), typeof(ServerPropertySettingDialog),
            new UIPropertyMetadata(Visibility.Visible));
        #endregion

        #region 公开属性

        /// <summary>
        /// 设备名称
        /// </summary>
        public string ServerName
        {
            get { return (string)GetValue(ServerNameProperty); }
            set { SetValue(ServerNameProperty, value); }
        }

        /// <summary>
        /// 点分格式的设备ID号，如192.10.1.0
        /// </summary>
        public string StrServerID
        {
            get { return (string)GetValue(StrServerIDProperty); }
            set { SetValue(StrServerIDProperty, value); }
        }
        
        /// <summary>
        /// 十进制格式的设备ID号
        /// </summary>
        public int ServerID
        {
            get { return (int)GetValue(ServerIDProperty); }
            set { SetValue(ServerIDProperty, value); }
        }

        public string MachineCode
        {
            get { return (string)GetValue(MachineCodeProperty); }
            set { SetValue(MachineCodeProperty, value); }
        }
        
        /// <summary>
        /// 设备名称是否可用 
        /// </summary>
        public Visibility ServerNameVisibility
        {
            get { return (Visibility)GetValue(ServerNameVisibilityProperty); }
            set { SetValue(ServerNameVisibilityProperty, value); }
        }

        public Visibility MachineCodeVisibility
        {
            get { return (Visibility)GetValue(MachineCodeVisibilityProperty); }
            set { SetValue(MachineCodeVisibilityProperty, value); }
        }
        /// <summary>
        /// Must be set before the dialog loads; Loaded and OK both do nothing while it is null. OK
        /// modifies this same instance in place.
        /// </summary>
        public UiServer UiServer { get; set; }

        /// <summary>
        /// Sent together with the server only on the add path, when the server's Id is -1.
        /// </summary>
        public UiObjectIdentity ContainerIdentity { get; set; }

        /// <summary>
        /// When true, Loaded hides the name, machine code and alarm configuration fields.
        /// </summary>
        public bool IsTopServer { get; set; }

        #endregion

        #region WPF事件

        public ServerPropertySettingDialog(UiServerNO serverNO)
        {
            this.InitializeComponent();
            // This ServerNO is passed into every UiMessageBag the dialog sends; it is separate
            // from the edited server number held in ServerID.
            this.ServerNO = serverNO;
            this.Loaded += ServerPropertySettingDialog_Loaded;
        }

        void ServerPropertySettingDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first, so the fields are filled from UiServer only on the first Loaded.
            this.Loaded -= ServerPropertySettingDialog_Loaded;
            if (this.UiServer != null)
            {
                // Two server flags map onto three exclusive choices: confirm disabled gives
                // auto-confirm, enabled with verify gives verify, and enabled alone gives plain
                // confirm. OK applies the reverse mapping.
                if (this.UiServer.IsEnableAlarmConfirm)
                {
                    if (this.UiServer.IsEnableAlarmConfirmVerify)
                    {
                        this.serverPropertySettingControl.IsEnableAlarmConfirmVerify = true;
                    }
                    else
                    {
                        this.serverPropertySettingControl.IsEnableAlarmConfirm = true;
                    }
                }
                else
                {
                    this.serverPropertySettingControl.IsAlarmAutoConfirm = true;
                }

                this.serverPropertySettingControl.RecordMaxCount = this.UiServer.RecordMaxCount;
                this.serverPropertySettingControl.AlarmDisplayTime = this.UiServer.AlarmDisplayTime;
                this.ServerName = this.UiServer.FullName;
                this.ServerID = this.UiServer.ServerNO.Value;
                this.StrServerID = this.GetStrServerID(this.ServerID);
                // Turns the byte array into plain hex, so bytes 0A 1B become "0A1B";
                // GetMachineCodeFromString reads that form back.
                this.MachineCode = BitConverter.ToString(this.UiServer.MachineCode).Replace("-", "");
                // The server number is editable only when the server's Id is -1, the same value
                // that selects the add path on OK.
                this.tbServerNo.IsReadOnly = !(this.UiServer.Id == -1);
                if (this.IsTopServer)
                {
                    this.ServerNameVisibility = Visibility.Collapsed;
                    this.MachineCodeVisibility = Visibility.Collapsed;
                    this.serverPropertySettingControl.AlarmConfigControlVisibility = Visibility.Collapsed;
                }
                else
                {
                    // Non-top servers keep the extra fields visible, and the dialog grows by 70.
                    this.Height += 70;
                }
            }
        }
        #endregion

        #region 事件
        private string GetStrServerID(int serverID)
        {
            byte[] idBytes = BitConverter.GetBytes(serverID).Reverse().ToArray();
            StringBuilder strServerIDBuilder = new StringBuilder();
            for (int ii = 0; ii < idBytes.Length; ii++)
            {
                strServerIDBuilder.Append(idBytes[ii].ToString());
                if (ii != (idBytes.Length - 1))
                {
                    strServerIDBuilder.Append(".");
                }
            }
            return strServerIDBuilder.ToString();
        }

        private int GetServerID(string strServerID)
        {
            try
            {
                string[] idArray = strServerID.Split('.');
                byte[] serverIDBytes = new byte[4];
                for (int ii = 0; ii < idArray.Length; ii++)
                {
                    serverIDBytes[ii] = (byte)int.Parse(idArray[3 - ii]);
                }
                return BitConverter.ToInt32(serverIDBytes, 0);
            }
            catch
            {
                return 0;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order, and the first failure shows its message and leaves the dialog
            // open: settings control, name (only when visible), server number format, alarm time
            // mask, a record count of at least 100, and an alarm time from 10 to 864000 inclusive.
            if (!this.serverPropertySettingControl.Validate())
            {
                return;
            }
            // With no server or no communicator, OK does nothing.
            if (this.UiServer != null && this.Communicator != null)
            {
                if (string.IsNullOrWhiteSpace(this.ServerName) && this.ServerNameVisibility == Visibility.Visible)
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ServerPropertySettingDialog.ServerNameCanNotNull", this), null);
                    return;
                }
                if (this.CheckServerCodeInvalid())
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ServerPropertySettingDialog.ServerIDCanNotNull", this), null);
                    return;
                }
                long alarmTime;
                if (!this.serverPropertySettingControl.alarmComfirmTimeEditor.GetMaskValue(out alarmTime))
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.AlarmTimeError"), null);
                    return;
                }
                if (this.serverPropertySettingControl.RecordMaxCount < 100)
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("UiDeviceError.SqlCountMax"), null);
                    return;
                }
                if (alarmTime < 10 || alarmTime > 864000)
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ServerPropertySettingDialog.AlarmTimeError", this), null);
                    return;
                }
                // Auto-confirm stores confirm off with verify on; otherwise confirm is on and
                // verify follows the control.
                if (this.serverPropertySettingControl.IsAlarmAutoConfirm)
                {
                    this.UiServer.IsEnableAlarmConfirm = false;
                    this.UiServer.IsEnableAlarmConfirmVerify = true;
                }
                else
                {
                    this.UiServer.IsEnableAlarmConfirm = true;
                    if (this.serverPropertySettingControl.IsEnableAlarmConfirmVerify)
                    {
                        this.UiServer.IsEnableAlarmConfirmVerify = true;
                    }
                    else
                    {
                        this.UiServer.IsEnableAlarmConfirmVerify = false;
                    }
                }
                this.UiServer.RecordMaxCount = this.serverPropertySettingControl.RecordMaxCount;
                this.UiServer.AlarmDisplayTime = this.serverPropertySettingControl.AlarmDisplayTime;
                // A machine code containing a space is rejected before any hex parsing.
                if (this.MachineCode.Contains(" "))
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ServerPropertySettingDialog.MachineCodeNotFormat", this), null);
                    return;
                }
                try
                {
                    // A wrong length returns null, which leads to the format message below; a
                    // non-hex pair makes Convert.ToByte throw a FormatException, which the catch
                    // at the end of this block handles.
                    byte[] machineCode = GetMachineCodeFromString(this.MachineCode);
                    this.UiServer.FullName = this.ServerName;
                    // ServerID is refreshed from the dotted text only here, after
                    // CheckServerCodeInvalid has confirmed four non-blank parts.
                    this.ServerID = this.GetServerID(this.StrServerID);
                    this.UiServer.ServerNO = new UiServerNO(this.ServerID);
                    if (machineCode != null)
                    {
                        this.UiServer.MachineCode = machineCode;
                    }
                    else
                    {
                        UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ServerPropertySettingDialog.MachineCodeNotFormat", this), null);
                        return;
                    }
                    // An Id of -1 selects the add path, which sends ContainerIdentity with the
                    // server; any other id sends a property modification for this single server.
                    if (this.UiServer.Id == -1)
                    {
                        UiMessageBag msgBag = new UiMessageBag((UInt16)UiMessageType.U_T_ADD_EQUIPMENT, this.ServerNO);
                        msgBag.MessageData.Add(this.ContainerIdentity);
                        msgBag.MessageData.Add(this.UiServer);
                        this.Communicator.SendMessageBag(msgBag, (comm, msgRnd, msgRst) =>
                        {
                            // Only success closes the dialog; a failure shows the localized error
                            // text and leaves the dialog open for another try.
                            if (ResultCodeEnumJudgeHelper.IsSucceeded(msgRnd.Head.ErrorCode))
                            {
                                this.DialogResult = DialogResult.OK;
                            }
                            else
                            {
                                UiMessageBox.ShowDialog(string.Format(MultiLanguageHelper.GetMultiLanguage("ServerPropertySettingDialog.AddServerFailedAndReason", this) + "{0}", Services.GetText(msgRnd.Head.ErrorCode))
                                    , MultiLanguageHelper.GetMultiLanguage("ServerPropertySettingDialog.AddServerFailed", this), UiMessageIcons.Warning);
                            }
                        });
                    }
                    else
                    {
                        UiMessageBag msgBag = new UiMessageBag((UInt16)UiMessageType.U_OS_MODIFY_SOME_INFO_OBJECT_PROPERTY, this.ServerNO);
                        msgBag.MessageData.Add(new List<UiNameObject>() { this.UiServer });
                        this.Communicator.SendMessageBag(msgBag, (comm, msgRnd, msgRst) =>
                        {
                            if (msgRnd.MessageData.Count > 0)
                            {
                                // The reply's first data item is read as per-object results, and a
                                // failed first result shows its reason. The dialog closes with OK
                                // only when the result list is empty and the header error code is
                                // OK.
                                List<OperatingResultsStruct> results = msgRnd.MessageData[0] as List<OperatingResultsStruct>;
                                if (results.Count > 0)
                                {
                                    OperatingResultsStruct failedResult = results[0];//单个修改
                                    if (ResultCodeEnumJudgeHelper.IsFailed(failedResult.OperationResult))
                                    {
                                        UiMessageBox.ShowDialog(string.Format(MultiLanguageHelper.GetMultiLanguage("ServerPropertySettingDialog.ModifyServerFailedAndReason", this) + "{0}", Services.GetText(failedResult.OperationResult))
                                    , MultiLanguageHelper.GetMultiLanguage("ServerPropertySettingDialog.ModifyServerFailed", this), UiMessageIcons.Warning);
                                    }
                                }
                                else
                                {
                                    if (msgRnd.Head.ErrorCode == ResponseError.OK)
                                    {
                                        this.DialogResult = DialogResult.OK;
                                    }
                                }
                            }
                        });
                    }
                }
                catch (FormatException)
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ServerPropertySettingDialog.MachineCodeNotFormat", this), null);
                }
            }
        }

        /// <summary>
        /// True when the ID does not have four dot-separated parts or any part is blank, e.g.
        /// "1..0.0" or "1.0.0." is rejected. Range is not checked here.
        /// </summary>
        private bool CheckServerCodeInvalid()
        {
            string[] strs = this.StrServerID.Split('.');
            if (strs.Length != 4)
            {
                return true;
            }
            foreach (string str in strs)
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    return true;
                }
            }
            return false;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private byte[] GetMachineCodeFromString(string machineCode)
        {
            // Accepts exactly 32 hex characters, read two at a time into 16 bytes, so "0A1B…"
            // gives 0x0A, 0x1B and so on; any other length returns null.
            byte[] machineCodeBytes = null;
            if (machineCode.Length == 32)
            {
                machineCodeBytes = new byte[16];
                for (int ii = 0; ii < machineCode.Length; ii += 2)
                {
                    machineCodeBytes[ii / 2] = Convert.ToByte(machineCode.Substring(ii, 2), 16);
                }
            }
            return machineCodeBytes;
        }

        #endregion

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
