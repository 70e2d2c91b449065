/*
 * Popup dialog that shows an object path in a text box. NameObjectPath sets and reads the path,
 * and the close button closes the window.
 */
using VCom.Windows;
using WelneTro.MapCtrl;
using WelneTro.Tree;
using WelneTro.UiMessage;
using WelneTro.MessageCommonStruct;
using WelneTro.UiObject;
using System.Windows;
using System.Windows.Controls;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    public partial class UiObjectDetailDataControl : BasePopupDialog
    {
        #region  属性
        /// <summary>
        /// 对象路径
        /// </summary>
        public string NameObjectPath
        {
            // The property stores nothing itself; it reads and writes txtObjectPath.Text.
            get { return txtObjectPath.Text; }
            set
            {
                txtObjectPath.Text = value;
            }
        }
        #endregion

        #region  构造函数

        /// <summary>
        /// 初始化
        /// </summary>
        public UiObjectDetailDataControl()
        {
            InitializeComponent();

        }
        #endregion

        #region  方法

        /// <summary>
        /// 关闭窗口按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog without setting a DialogResult.
            Close();
        }
        #endregion

    }
}
