/*
 * Dialog that edits the server connection settings held by the ServerInfo singleton. Init copies
 * the current values and connection status into the fields. On OK the input is validated, written
 * back to the singleton, saved through ConfigHelper and used to start a login before the dialog
 * closes with OK. Cancel closes it without changing anything.
 */
using System;
using VCom.Windows;

namespace SyvoRo.ModbusCollectionServer
{
    public partial class ServerConfigDialog : BasePopupDialog
    {
        public ServerConfigDialog()
        {
            InitializeComponent();
            Init();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Window size and header are set in code after InitializeComponent has built the
            // fields.
            this.Width=350;
            this.Height=280;
            this.Header="配置";
            this.txtServerName.Text=ServerInfo.GetInstance().IPAddress;
            this.txtPort.Value=ServerInfo.GetInstance().Port.ToString();
            this.txtUserName.Text=ServerInfo.GetInstance().UserName;
            this.txtPassword.Password=ServerInfo.GetInstance().Password;
            this.txtConnectStatus.Text = ServerCommunication.Single.ServerConnectionStatus;
        }

        /// <summary>
        /// 【确定】
        /// </summary>
        private void btnOK_Click(object sender,System.Windows.RoutedEventArgs e)
        {
            // Checks run in order and stop at the first failure, leaving the dialog open with
            // nothing saved.
            if(string.IsNullOrEmpty(this.txtServerName.Text.Trim()))
            {
                UiMessageBox.ShowDialog("服务器IP地址或域名不能为空!");
                return;
            }
            if(string.IsNullOrEmpty(this.txtPort.Value.Trim()))
            {
                UiMessageBox.ShowDialog("服务器端口号不能为空!");
                return;
            }
            int port=0;
            // TryParse accepts surrounding spaces, so " 502 " is taken as 502.
            if(!int.TryParse(this.txtPort.Value,out port))
            {
                UiMessageBox.ShowDialog("服务器端口号输入不正确!");
                return;
            }
            if(port<1||port>65535)
            {
                UiMessageBox.ShowDialog("服务器端口号输入不正确，范围是：1~65535 !");
                return;
            }
            // The password may be empty and is stored untrimmed, unlike the address and user name.
            if(string.IsNullOrEmpty(this.txtUserName.Text.Trim()))
            {
                UiMessageBox.ShowDialog("用户名不能为空!");
                return;
            }
            //修改ServerInfo信息
            ServerInfo.GetInstance().IPAddress=this.txtServerName.Text.Trim();
            // The singleton is updated first so the same object is both persisted and passed to
            // StartLogin.
            ServerInfo.GetInstance().Port=port;
            ServerInfo.GetInstance().UserName=this.txtUserName.Text.Trim();
            ServerInfo.GetInstance().Password=this.txtPassword.Password;
            //保存服务器配置信息
            ConfigHelper.SaveServerInfo(ServerInfo.GetInstance());
            //登录到服务器
            ServerCommunication.Single.StartLogin(ServerInfo.GetInstance());
            this.DialogResult=DialogResult.OK;
        }
        /// <summary>
        /// 【取消】
        /// </summary>
        private void btnCancel_Click(object sender,System.Windows.RoutedEventArgs e)
        {
            this.DialogResult=DialogResult.Cancel;
        }
    }
}
