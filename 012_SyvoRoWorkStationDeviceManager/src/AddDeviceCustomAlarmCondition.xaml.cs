/*
 * Lets the user create or edit a custom alarm condition in a popup: choose an alarm template and
 * an alarm type, give a name and description, set trigger, clear and escalation delays, and
 * compose the alarm text. The constructors fill the input fields. On Loaded, two lookups keyed by
 * MachineCode fill the template and alarm-type lists. In edit mode the stored parameters are read
 * into m_ParamList before the template is selected, so the selection handler builds the template's
 * parameter control with those values. On OK the input is checked and copied into the public
 * properties, which the caller reads after DialogResult is set to OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiObject;
using WelneTro.Tree;
using WelneTro.UiMessageCommonStruct;
using WelneTro.UiMessage;
using System.Text.RegularExpressions;

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// 添加自定义告警条件窗口
    /// </summary>
    public partial class AddDeviceCustomAlarmCondition : BasePopupDialog
    {
        /// <summary>
        /// 自定义告警条件，保留用于修改
        /// </summary>
        UiAlarmCondition m_AlarmCondition = null;

        /// <summary>
        /// 自定义告警条件所属树节点
        /// </summary>
        UiTreeDataNode m_DataNode = null;

        /// <summary>
        /// 当前控件集合中的UCAlarmTemplateBase控件对象
        /// </summary>
        UCAlarmTemplateBase m_UCAlarmTemplateEdit = null;

        #region 属性
        /// <summary>
        /// 当前设备所属机组编码
        /// </summary>
        public string MachineCode { get; set; }

        /// <summary>
        /// 表达式是否有效
        /// </summary>
        public bool IsExpressEnable
        {
            get
            {
                // IsChecked is a nullable bool, so comparing with true turns both null and false
                // into false; the value is read live from the checkbox rather than copied on OK.
                return chkConditionIsEnable.IsChecked == true ? true : false;
            }
        }

        /// <summary>
        /// 自定义告警模板类型
        /// </summary>
        public int nAlarmClass { get; set; }

        /// <summary>
        /// 自定义告警条件名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 自定义告警条件描述
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// 告警信息
        /// </summary>
        public string AlarmDesc { get; set; }

        /// <summary>
        /// 参数信息
        /// </summary>
        public UiParamInfo[] ParamInfo { get; set; }

        /// <summary>
        /// 关联告警类型
        /// </summary>
        public int nAlarmTypeID { get; set; }

        /// <summary>
        /// 触发延时
        /// </summary>
        public int DelayTime { get; set; }
        /// <summary>
        /// 消除延时
        /// </summary>
        public int DelayTimeEnd { get; set; }
        /// <summary>
        /// 普通升级成重要的时间
        /// </summary>
        public int TimeToImportant { get; set; }
        /// <summary>
        /// 重要升级为紧急的时间
        /// </summary>
        public int TimeToUrgent { get; set; }
        #endregion

        /// <summary>
        /// 参数列表
        /// </summary>
        private List<string> m_ParamList = new List<string>();

        /// <summary>
        /// 构造函数
        /// </summary>
        public AddDeviceCustomAlarmCondition()
        {
            InitializeComponent();
            // Both list queries run on Loaded rather than here, after the caller has had the
            // chance to set MachineCode on the new instance; both queries use that value.
            this.Loaded += new RoutedEventHandler(AddCustomAlarmCondition_Loaded);
            // New conditions start with all four times at 0, which lies inside the 0 to 10000
            // range IsValid accepts, and with the condition enabled.
            this.txtDelayTime.Text="0";
            this.txtDelayEndTime.Text = "0";
            this.txtToImportant.Text = "0";
            this.txtToUrgent.Text = "0";
            this.chkConditionIsEnable.IsChecked = true;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="alarmCondition">自定义告警条件</param>
        public AddDeviceCustomAlarmCondition(UiAlarmCondition alarmCondition)
            : this()
        {
            // The cast yields null for conditions that are not device-point conditions; those
            // leave the alarm text box empty.
            var devicePointalarmCondition = alarmCondition as UiDevicePointAlarmCondition;

            // Keeping the condition marks the dialog as being in edit mode: Loaded,
            // GetAllAlarmType and the template selection handler all branch on whether it is null.
            this.m_AlarmCondition = alarmCondition;
            txtName.Text = m_AlarmCondition.FullName;
            txtDesc.Text = m_AlarmCondition.Description;

            if (devicePointalarmCondition != null)
            {
                txtAlarmDesc.Text = devicePointalarmCondition.AlarmDesc;
            }

            //修改时不可修改
            this.combAlarmTemplate.IsEnabled = false;

            // The : this() call has already written the defaults, so these assignments overwrite
            // them with the stored times.
            this.txtDelayTime.Text = alarmCondition.DelayTime.ToString();
            this.txtDelayEndTime.Text = alarmCondition.ClearDelayTime.ToString();

            this.txtToImportant.Text = alarmCondition.UpgradeTime1to2.ToString();
            this.txtToUrgent.Text = alarmCondition.UpgradeTime2to3.ToString();
            this.chkConditionIsEnable.IsChecked = alarmCondition.IsEnable;
        }

        /// <summary>
        /// 窗体loaded调用的方法
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e"></param>
        void AddCustomAlarmCondition_Loaded(object sender, RoutedEventArgs e)
        {

            // The callback fills the template list. In edit mode it also looks up the stored
            // template; a new condition gets no template selection, and BtnOK_Click refuses to
            // continue until one is picked.
            AlarmDataUtility.Singleton.GetAlarmTemplateList(MachineCode, (alarmTempList) =>
            {
                combAlarmTemplate.ItemsSource = alarmTempList;
                combAlarmTemplate.DisplayMemberPath = "FullName";

                if (m_AlarmCondition != null)
                {
                    UiParamInfo param;
                    //修改自定义告警条件时查找设置自定义告警模板和自定义告警类型
                    foreach (UiAlarmTemplate template in alarmTempList)
                    {
                        // Only the template whose Id equals the condition's stored AlarmTemplate
                        // is used; if none matches, nothing is selected and m_ParamList stays
                        // empty.
                        if (template.Id == m_AlarmCondition.AlarmTemplate)
                        {
                            //修改时把保存的值赋给参数列表 以便新建参数控件时赋值
                            int paramCount = GetParamCount(template.GetExpression());
                            for (int i = 0; i < paramCount; i++)
                            {
                                param = new UiParamInfo();

                                // Only parameters that GetConditionParam reports as found are
                                // added, so m_ParamList can hold fewer entries than paramCount,
                                // and their order follows the index i.
                                if (m_AlarmCondition.GetConditionParam(i, ref param))
                                {
                                    this.m_ParamList.Add(param.Param);
                                }
                            }

                            //赋值选中定义告警模板
                            combAlarmTemplate.SelectedItem = template;
                            break;
                        }
                    }
                }
            });

            // GetAllAlarmType runs after the template query has been started; its edit-mode
            // fallback reads combAlarmTemplate.SelectedItem, which is still null if the template
            // callback has not yet run.
            GetAllAlarmType();
        }

        /// <summary>
        /// 从数据库中查询所有的告警类型
        /// </summary>
        private void GetAllAlarmType()
        {
            // The callback filters the alarm classes, fills the alarm-type list keyed by Id, and
            // chooses the initial selection.
            AlarmDataUtility.Singleton.GetAlarmClassList(MachineCode, (alarmList) =>
            {
                List<UiAlarmClass> alarms = new List<UiAlarmClass>();
                foreach (var alarm in alarmList)
                {
                    //只允许添加最后一站的告警类型，内置的
                    if (alarm.Inherent == false)
                    {
                        alarms.Add(alarm);
                        continue;
                    }
                    // The Id is compared as an unsigned value, so a negative int Id counts as a
                    // large number here rather than being rejected as less than zero.
                    if ((uint)alarm.Id > 0xb1000000)
                    {
                        alarms.Add(alarm);
                    }
                }
                combAlarmTypes.ItemsSource = alarms;
                combAlarmTypes.DisplayMemberPath = "FullName";
                combAlarmTypes.SelectedValuePath = "Id";
                if (m_AlarmCondition != null)
                {
                    // A stored alarm class of 0 means none was saved, so the selected template's
                    // own AlarmClass is used instead.
                    if (m_AlarmCondition.GeneratAlarmClass != 0)
                    {
                        combAlarmTypes.SelectedValue = m_AlarmCondition.GeneratAlarmClass;
                    }
                    else
                    {
                        UiAlarmTemplate alarmTemplate = combAlarmTemplate.SelectedItem as UiAlarmTemplate;
                        if (alarmTemplate != null)
                        {
                            combAlarmTypes.SelectedValue = alarmTemplate.AlarmClass;
                        }
                    }
                }
                else if (combAlarmTypes.Items.Count > 0)
                {
                    // New conditions default to the first alarm type in the filtered list; if the
                    // list is empty nothing is selected, and IsValid then blocks OK.
                    combAlarmTypes.SelectedIndex = 0;
                }
            });
        }

        /// <summary>
        /// 解析表达式  获取参数个数
        /// </summary>
        /// <param name="express">表达式</param>
        /// <returns>int类型的参数个数</returns>
        private int GetParamCount(string express)
        {
            int matchCount = 0;
            // Matches a brace pair holding optional spaces and digits, such as "{0}", "{ 12 }" or
            // "{}"; "{0} > {1}" gives two matches.
            string pattern = "{ *\\d* *}";
            MatchCollection mc = Regex.Matches(express, pattern);
            List<string> matchList = new List<string>();

            foreach (Match m in mc)
            {
                string value = m.Value;
                //正则表达式查参数字符串中的数字
                pattern = "\\d+";
                // Pulls the digits out of the matched brace text; for "{ 12 }" this is "12", and
                // for "{}" the match value is empty.
                Match patternMatch = Regex.Match(value, pattern);
                if (!String.IsNullOrEmpty(patternMatch.Value) || !matchList.Contains(patternMatch.Value))
                {
                    matchCount++;
                    matchList.Add(value);
                }
            }

            return matchCount;
        }

        /// <summary>
        /// 表达式下拉列表选择发生改变后调用的事件
        /// </summary>
        /// <param name="sender">选择控件</param>
        /// <param name="e">事件参数</param>
        private void combAlarmTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UiAlarmTemplate alarmTemplate = combAlarmTemplate.SelectedItem as UiAlarmTemplate;
            if (alarmTemplate != null)
            {
                // The previous parameter control and its label are removed before the new one is
                // added, so the panel shows one template's parameters at a time.
                ParamStkPanel.Children.Clear();

                //根据选择的自定义告警模板的ID，得到模板所对应的控件
                this.m_UCAlarmTemplateEdit = AlarmTemplateControlTool.GetControl(alarmTemplate.Id, (m_AlarmCondition != null ? m_AlarmCondition.Id : -1), this.m_DataNode, m_ParamList, false);
                // If no control exists for the template, m_UCAlarmTemplateEdit stays null and
                // GetParamConditionInfo later returns an empty array.
                if (this.m_UCAlarmTemplateEdit != null)
                {
                    TextBlock textBlock = new TextBlock();
                    textBlock.Text = MultiLanguageHelper.GetMultiLanguage("AddDeviceCustomAlarmCondition.BindDevicePointValue", this);
                    ParamStkPanel.Children.Add(textBlock);
                    ParamStkPanel.Children.Add(this.m_UCAlarmTemplateEdit);
                }
            }
        }

        /// <summary>
        /// 验证窗体输入值是否合法
        /// </summary>
        /// <returns>返回布尔型　合法为 true</returns>
        private bool IsValid()
        {
            string templateName = "";

            // Checks run in a fixed order and stop at the first failure, showing one message each
            // time.
            if (txtName.Text.Trim() == "")
            {
                templateName = Services.Text.GetText("AddDeviceCustomAlarmCondition.PlsInputName", this);
                UiMessageBox.ShowDialog(templateName);
                return false;
            }

            //触发延时时间
            int nDelayTime;
            // Each time field must parse as an int between 0 and 10000 inclusive: "10000" passes,
            // while "10001", "-1", an empty box and "abc" all fail with the same message.
            if (int.TryParse(txtDelayTime.Text, out nDelayTime))
            {
                if (nDelayTime < 0 || nDelayTime > 10000)
                {
                    templateName = Services.Text.GetText("AddDeviceCustomAlarmCondition.DelayTimeError", this);
                    UiMessageBox.ShowDialog(templateName);
                    return false;
                }
                else
                {
                    // Valid values are written to the public properties as they pass. If a later
                    // check fails, the properties already assigned keep their new values.
                    this.DelayTime = nDelayTime;
                }
            }
            else
            {
                templateName = Services.Text.GetText("AddDeviceCustomAlarmCondition.DelayTimeError", this);
                UiMessageBox.ShowDialog(templateName);
                return false;
            }

            //消除延迟
            int nDelayTimeEnd;
            if (int.TryParse(txtDelayEndTime.Text, out nDelayTimeEnd))
            {
                if (nDelayTimeEnd < 0 || nDelayTimeEnd > 10000)
                {
                    templateName = Services.Text.GetText("AddDeviceCustomAlarmCondition.DelayTimeEndError", this);
                    UiMessageBox.ShowDialog(templateName);
                    return false;
                }
                else
                {
                    this.DelayTimeEnd = nDelayTimeEnd;
                }
            }
            else
            {
                templateName = Services.Text.GetText("AddDeviceCustomAlarmCondition.DelayTimeEndError", this);
                UiMessageBox.ShowDialog(templateName);
                return false;
            }
            //告警类型
            if (combAlarmTypes.SelectedValue == null)
            {
                UiMessageBox.ShowDialog("请选择告警类型!");
                return false;
            }
            //升级为重要
            int nTimeToImportant;
            if (int.TryParse(txtToImportant.Text, out nTimeToImportant))
            {
                if (nTimeToImportant < 0 || nTimeToImportant > 10000)
                {
                    templateName = Services.Text.GetText("AddDeviceCustomAlarmCondition.TimeToImportError", this);
                    UiMessageBox.ShowDialog(templateName);
                    return false;
                }
                else
                {
                    this.TimeToImportant = nTimeToImportant;
                }
            }
            else
            {
                templateName = Services.Text.GetText("AddDeviceCustomAlarmCondition.TimeToImportError", this);
                UiMessageBox.ShowDialog(templateName);
                return false;
            }
            //升级为紧急
            int nTimeToUrgent;
            if (int.TryParse(txtToUrgent.Text, out nTimeToUrgent))
            {
                if (nTimeToUrgent < 0 || nTimeToUrgent > 10000)
                {
                    templateName = Services.Text.GetText("AddDeviceCustomAlarmCondition.TimeToUrgentError", this);
                    UiMessageBox.ShowDialog(templateName);
                    return false;
                }
                else
                {
                    this.TimeToUrgent = nTimeToUrgent;
                }
            }
            else
            {
                templateName = Services.Text.GetText("AddDeviceCustomAlarmCondition.TimeToUrgentError", this);
                UiMessageBox.ShowDialog(templateName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 返回自定义告警条件的参数信息
        /// </summary>
        /// <returns>返回参数信息集合</returns>
        private UiParamInfo[] GetParamConditionInfo()
        {
            //创建一个参数对象的集合
            List<UiParamInfo> paramConditionList = new List<UiParamInfo>();
            // Builds one UiParamInfo per argument string from the template control, with only
            // Param set. Their order follows AlarmTemplateArgs.
            if (this.m_UCAlarmTemplateEdit != null)
            {
                UiParamInfo zParamInfo = new UiParamInfo();

                //得到控件集合中的参数名
                foreach (string str in m_UCAlarmTemplateEdit.AlarmTemplateArgs)
                {
                    zParamInfo = new UiParamInfo();
                    zParamInfo.Param = str;
                    //到的参数的集合
                    paramConditionList.Add(zParamInfo);
                }
            }
            //convert to uiparam[]
            return paramConditionList.ToArray();
        }

        #region UI事件处理

        /// <summary>
        /// 确认按钮事件处理
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            UiAlarmTemplate alarmTemplate = combAlarmTemplate.SelectedItem as UiAlarmTemplate;
            // The template is checked before IsValid, so a missing template is reported ahead of
            // any other input error.
            if (alarmTemplate == null)
            {
                string errorMsg = Services.Text.GetText("AddDeviceCustomAlarmCondition.InputTemplate", this);
                UiMessageBox.ShowDialog(errorMsg);
                return;
            }
            if (!IsValid())
            {
                return;
            }
            // The alarm class comes from the template, while nAlarmTypeID comes from the
            // alarm-type list. The two can differ, because the list selection may be changed by
            // the user or loaded from the stored condition.
            nAlarmClass = alarmTemplate.AlarmClass;
            FullName = txtName.Text;
            Desc = txtDesc.Text;
            AlarmDesc = txtAlarmDesc.Text;
            ParamInfo = GetParamConditionInfo();
            // SelectedValuePath is "Id", so this unboxes the selected alarm class's Id; IsValid
            // has already ensured it is not null.
            nAlarmTypeID = (int)combAlarmTypes.SelectedValue;

            // Signals success to the caller, which then reads the public properties filled above.
            // Cancel closes the dialog without setting this result.
            this.DialogResult = VCom.Windows.DialogResult.OK;
        }

        /// <summary>
        /// 取消按钮事件处理
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 清除按钮事件处理
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            txtAlarmDesc.Text = "";
        }

        /// <summary>
        /// 插入变量按钮
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void btnExpressions_Click(object sender, RoutedEventArgs e)
        {

            Button btn = sender as Button;
            if (btn != null)
            {
                string valiableStr = string.Empty;
                // The button's Tag selects the placeholder. A null Tag converts to 0 and any value
                // other than 1 to 3 leaves valiableStr empty, so nothing is added. A non-numeric
                // Tag string makes Convert.ToInt32 throw.
                switch (Convert.ToInt32(btn.Tag))
                {
                    case 1:
                        valiableStr = "{DeviceName}";
                        break;
                    case 2:
                        valiableStr = "{PointName}";
                        break;
                    case 3:
                        valiableStr = "{PointValue}";
                        break;
                }
                // The placeholder is always appended to the end of the existing alarm text, not
                // inserted at the caret; the empty-text branch gives the same result as appending.
                string oldStr = txtAlarmDesc.Text;
                if (string.IsNullOrEmpty(oldStr))
                {
                    txtAlarmDesc.Text = valiableStr;
                }
                else
                {
                    oldStr += valiableStr;
                    txtAlarmDesc.Text = oldStr;
                }
            }
        }
        #endregion
    }
}
