/*
 * Shows an alarm confirmation page inside a wizard. The two-argument constructor takes the
 * top-level server node ID from the alarm key and writes the matching server's address into
 * txtserver. The IWizardContent members keep the title, description and icon as plain properties
 * and return fixed results when the page is entered or left. A helper turns a string into a Base64
 * MD5 digest.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using WelneTro.Tree;
using VCom.Windows;
using WelneTro.UiMessage;
using WelneTro.UiMessageCommonStruct;
using System.Security.Cryptography;
using System.IO;

namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// AlarmComfirmView.xaml 的交互逻辑
    /// </summary>
    public partial class AlarmComfirmView : UserControl, IWizardContent
    {
        public AlarmComfirmView()
        {
            InitializeComponent();
        }
        /// <param name="alarmKeyID">报警ID</param>
        public AlarmComfirmView(string type, Int64 alarmKeyID)
        {
            InitializeComponent();

            //根据报警ID解析出本地节点，求服务器地址
            int id = (int)(alarmKeyID >> 32);

            // The loop has no break, so with several matches the last address wins; with none,
            // txtserver keeps its current text.
            for (int i = 0; i < VCom.Windows.FrameworkWindowHolder.FrameworkWindow.ServerManager.Communications.Count; i++)
            {
                if (VCom.Windows.FrameworkWindowHolder.FrameworkWindow.ServerManager.Communications[i].TopLevelServerNodeID == id)
                {
                    txtserver.Text = VCom.Windows.FrameworkWindowHolder.FrameworkWindow.ServerManager.Communications[i].ServerInfo.ServerAddress;
                }
            }
        }
        #region 自动密码核对


        //仅供参考
        /// <summary>
        /// 加密计算
        /// </summary>
        private string Md5Compute(string strValue)
        {
            byte[] sbytes = Encoding.ASCII.GetBytes(strValue);
            MD5 md5 = MD5.Create();

            // A 16-byte MD5 digest always encodes to 24 Base64 characters.
            return Convert.ToBase64String(md5.ComputeHash(sbytes));
        }

        #endregion

        #region IWizardContent 成员

        public bool EnterPage(object initiator)
        {
            return false;
        }

        public bool ExitPage(object dataAccepter)
        {
            return true;
        }

        public Uri IconPath
        {
            get;
            set;
        }

        public string WizardContentDescription
        {
            get;
            set;
        }

        public string WizardContentTitle
        {
            get;
            set;
        }

        #endregion


    }
}
