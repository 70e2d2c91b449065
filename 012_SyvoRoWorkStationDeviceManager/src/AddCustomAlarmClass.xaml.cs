/*
 * Dialog for entering or editing a custom alarm class. It fills a level combo box with localized
 * names and can preload an existing class. On OK it validates the inputs, copies them into
 * AlarmClassName, Level and Description, and closes with an OK result. Callers should read those
 * properties only after an OK result, and a class flagged as inherent is shown but never accepted.
 */
using System;
using System.Collections.Generic;
using VCom.Windows;
using VCom.Windows.Controls;
using WelneTro.Common;
using WelneTro.UiObject;
using WelneTro.Services;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// AddCustomAlarmClass.xaml 的交互逻辑
    /// 增加告警类型的UI
    /// </summary>
    public partial class AddCustomAlarmClass : BasePopupDialog
    {
        /// <summary>
        /// 记录是否为系统自带的属性类
        /// </summary>
        private bool m_IsInherent;

        /// <summary>
        /// 告警类型名称
        /// </summary>
        public string AlarmClassName { get; set; }

        /// <summary>
        /// 级别
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public AddCustomAlarmClass()
        {
            InitializeComponent();
            // InitData must run after InitializeComponent because it binds the combo box that
            // InitializeComponent creates.
            InitData();
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public AddCustomAlarmClass(UiAlarmClass alarmClass)
            :this()
        {
            // Chaining to the parameterless constructor means the level list already exists when
            // the stored level is selected below.
            this.txtName.Text = alarmClass.FullName;
            this.txtDesc.Text = alarmClass.Description;
            this.m_IsInherent = alarmClass.Inherent;
            // The level is used as a list position, so it matches the entry with that key only
            // while levels 0 to 3 are all present and added in ascending order.
            this.combAlarmLevel.SelectedIndex = alarmClass.Level;
        }

        #endregion

        private void InitData()
        {
            Dictionary<int, string> dics = new Dictionary<int, string>();
            // Only enum values from 0 to 3 become choices; each key is the numeric level and each
            // value its localized text, so levels 0..3 give four entries.
            foreach (int n in Enum.GetValues(typeof(AlarmLevel)))
            {
                if (n >= 0 && n <= 3)
                {
                    string strText = WelneTro.Utility.MultiLanguage.Services.GetText((AlarmLevel)n);
                    dics.Add(n, strText);
                }
            }
            this.combAlarmLevel.SelectedIndex = 0;
            // Items are KeyValuePair entries, so the box shows the Value text while BtnOK_Click
            // reads the Key.
            this.combAlarmLevel.DisplayMemberPath = "Value";
            this.combAlarmLevel.ItemsSource = dics;
        }

        /// <summary>
        /// 确定 Button 的处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void BtnOK_Click(object sender, EventArgs e)
        {
            string strText = string.Empty;

            // Inherent classes are rejected before any other check, so the properties stay
            // unchanged and the dialog stays open.
            if (this.m_IsInherent)
            {
                strText = WelneTro.Utility.MultiLanguage.Services.Text.GetText("AddCustomAlarmClass.CantEdit", this);

                UiMessageBox.ShowDialog(strText);

                return;
            }

            //验证名称
            if (string.IsNullOrEmpty(txtName.Text.Trim()))
            {
                strText = WelneTro.Utility.MultiLanguage.Services.Text.GetText("AddCustomAlarmClass.ClassNameIsNull", this);

                UiMessageBox.ShowDialog(strText);

                return;
            }

            //验证告警级别
            if (combAlarmLevel.SelectedIndex < 0)
            {
                strText = WelneTro.Utility.MultiLanguage.Services.Text.GetText("AddCustomAlarmClass.InputClassLevel", this);

                UiMessageBox.ShowDialog(strText);

                return;
            }

            //将数据赋值
            KeyValuePair<int, string> kvp = (KeyValuePair<int, string>)this.combAlarmLevel.SelectedItem;
            this.AlarmClassName = this.txtName.Text.Trim();
            // The stored level is the selected pair's key, not its index; the name is trimmed
            // while the description is kept as typed.
            this.Level = kvp.Key;
            this.Description = this.txtDesc.Text;

            //设置对话框关闭
            this.DialogResult = VCom.Windows.DialogResult.OK;
        }

        /// <summary>
        /// 取消 Button 点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void BtnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
