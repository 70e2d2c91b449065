/*
 * Runs a popup dialog that creates a new alarm condition or edits an existing one. The user picks
 * an alarm template and an alarm class, and enters a name, a description and three times; the
 * template's own editor control supplies the parameters and device IDs. On load, the template and
 * class lists are fetched through AlarmDataUtility callbacks for MachineCode. In edit mode the
 * dialog also preselects the stored template and class and seeds the parameter list from the
 * condition. Choosing a template rebuilds the editor control, which the OK handler reads. The OK
 * handler copies the results into public properties and sets DialogResult to OK only when every
 * check passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WelneTro.UiObject;
using WelneTro.Tree;
using WelneTro.Utility.MultiLanguage;
using WelneTro.UiMessage;
using System.Text.RegularExpressions;
using VCom.Windows;
using System.Windows.Input;

namespace SyvoRo.WorkStation.DeviceManager
{
    public partial class AddCustomAlarmCondition : BasePopupDialog
    {
        /// <summary>
        /// Used by both list fetches in the Loaded handler and by the class refresh in
        /// imgSet_MouseDown, so it has to be set before the dialog is shown.
        /// </summary>
        public string MachineCode { get; set; }
        /// <summary>
        /// 表达式条件是否启用
        /// </summary>
        public bool IsExpressEnable { get { return chkConditionIsEnable.IsChecked == true && chkConditionIsEnable.IsChecked!=null; } }
        /// <summary>
        /// 报警模板ID
        /// </summary>
        public int TemplateID { get; set; }

        /// <summary>
        /// Filled on OK from the AlarmClass of the selected template, not from the alarm class
        /// combo box.
        /// </summary>
        public int nAlarmClass { get; set; }

        /// <summary>
        /// 报警条件名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 报警类别ID
        /// </summary>
        public int nAlarmTypeID { get; set; }

        /// <summary>
        /// 报警条件描述
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// 报警模的设备参数信息
        /// </summary>
        public UiParamInfo[] ParamInfo { get; set; }

        /// <summary>
        /// 报警条件设备列表集合
        /// </summary>
        public List<int> DeviceIds
        {
            // Returns the current field; it stays an empty list until BtnOK_Click replaces it with
            // the editor control's DeviceID list.
            get
            {
                return m_DeviceIds;
            }
        }

        /// <summary>
        /// 报警延迟时间
        /// </summary>
        public int DelayTime { get; set; }

        /// <summary>
        /// 转为次要报警时间
        /// </summary>
        public int TimeToImportant { get; set; }

        /// <summary>
        /// 转为紧急报警时间
        /// </summary>
        public int TimeToUrgent { get; set; }

        /// <summary>
        /// Null in add mode, set in edit mode; this decides whether the dialog preselects the
        /// template and class and which condition ID goes to the editor factory.
        /// </summary>
        UiAlarmCondition m_AlarmCondition;
        UiTreeDataNode m_DataNode;
        /// <summary>
        /// Parameter strings read from the edited condition in the Loaded handler; the template
        /// editor is built from them, and the list stays empty in add mode.
        /// </summary>
        List<string> m_ParamList = new List<string>();
        List<int> m_DeviceIds = new List<int>();

        /// <summary>
        /// The three time boxes start at "0", so IsValid accepts them unless the user changes them;
        /// the lists themselves are fetched only when the window raises Loaded.
        /// </summary>
        public AddCustomAlarmCondition(UiTreeDataNode dataNode)
        {
            InitializeComponent();
            m_DataNode = dataNode;
            this.Loaded += AddCustomAlarmCondition_Loaded;
            this.txtDelayTime.Text = "0";
            this.txtToImportant.Text = "0";
            this.txtToUrgent.Text = "0";
        }

        /// <summary>
        /// Chains to the add-mode constructor first, then overwrites its "0" defaults with the
        /// stored times; the template combo box is disabled, so an edited condition keeps its
        /// template.
        /// </summary>
        public AddCustomAlarmCondition(UiAlarmCondition alarmCondition, UiTreeDataNode dataNode)
            : this(dataNode)
        {
            m_AlarmCondition = alarmCondition;
            txtName.Text = m_AlarmCondition.FullName;
            txtDesc.Text = m_AlarmCondition.Description;
            combAlarmTemplate.IsEnabled = false;
            this.txtDelayTime.Text = alarmCondition.DelayTime.ToString();
            this.txtToImportant.Text = alarmCondition.UpgradeTime1to2.ToString();
            this.txtToUrgent.Text = alarmCondition.UpgradeTime2to3.ToString();
            chkConditionIsEnable.IsChecked = alarmCondition.IsEnable;
        }

        /// <summary>
        /// 初始化窗体根据传过来的报警条件刷新报警信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AddCustomAlarmCondition_Loaded(object sender, RoutedEventArgs e)
        {
            // In edit mode the callback finds the template whose Id equals the condition's
            // AlarmTemplate, counts the distinct placeholders in its expression and reads that
            // many stored parameters.
            AlarmDataUtility.Singleton.GetAlarmTemplateList(MachineCode, alarmTempList =>
            {
                combAlarmTemplate.ItemsSource = alarmTempList;
                combAlarmTemplate.DisplayMemberPath = "FullName";
                if (m_AlarmCondition != null)
                {
                    int paramCount = -1;
                    foreach (var item in alarmTempList)
                    {
                        if (item.Id == m_AlarmCondition.AlarmTemplate)
                        {
                            paramCount = GetParamCount(item.GetExpression());
                            for (int i = 0; i < paramCount; i++)
                            {
                                UiParamInfo paramInfo = new UiParamInfo();
                                // A parameter index the condition cannot supply is skipped, so
                                // m_ParamList can be shorter than paramCount.
                                if (m_AlarmCondition.GetConditionParam(i, ref paramInfo))
                                {
                                    m_ParamList.Add(paramInfo.Param);
                                }
                            }
                            // Must come after m_ParamList is filled, because setting SelectedItem
                            // fires combAlarmTemplate_SelectionChanged, which builds the editor
                            // from that list.
                            combAlarmTemplate.SelectedItem = item;
                            break;
                        }
                    }
                }
            });

            this.GetAllAlarmType();
        }

        private void GetAllAlarmType()
        {
            AlarmDataUtility.Singleton.GetAlarmClassList(MachineCode, alarmList =>
            {
                combAlarmTypes.ItemsSource = alarmList;
                combAlarmTypes.DisplayMemberPath = "FullName";
                combAlarmTypes.SelectedValuePath = "Id";

                if (m_AlarmCondition != null)
                {
                    // Matches against each class's Id through SelectedValuePath; if no class has
                    // that Id, nothing is selected and OK later stops at the null check.
                    combAlarmTypes.SelectedValue = m_AlarmCondition.GeneratAlarmClass;
                }
                else
                {
                    // Add mode defaults to the first class when the list is not empty.
                    if (combAlarmTypes.Items.Count > 0)
                    {
                        combAlarmTypes.SelectedIndex = 0;
                    }
                }              
            });
        }

        /// <summary>
        /// 获取表达式中参数的个数
        /// </summary>
        /// <param name="express">表达式</param>
        /// <returns>参数个数</returns>
        private int GetParamCount(string express)
        {
            int count = 0;
            // Counts distinct numeric indices inside braces, allowing spaces around the digits.
            // For example, "{0}>{1} && {0}<9" matches {0}, {1} and {0}, which gives the distinct
            // values "0" and "1", so the result is 2.
            string pattern = @"{ *\d* *}";//报警的表达式中的参数都是这样 {0}{1}{2}{3}{4}{5}
            MatchCollection mc = Regex.Matches(express, pattern);
            List<string> alreadycount = new List<string>();
            foreach (Match ma in mc)
            {
                string val = ma.Value;
                pattern = @"\d+";
                Match md = Regex.Match(val, pattern);
                // A "{}" match has no digits, so md.Value is empty and the match is not counted;
                // the indices are compared as strings, so "{01}" and "{1}" count separately.
                if (!string.IsNullOrEmpty(md.Value))
                {
                    if (!alreadycount.Contains(md.Value))
                    {
                        count++;
                        alreadycount.Add(md.Value);
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// 选择报警模板触发该事件加载参数编辑界面
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void combAlarmTemplate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var alarmtemp = combAlarmTemplate.SelectedItem as UiAlarmTemplate;
            if (alarmtemp != null)
            {
                // Removes the previous editor so that the panel and m_UCAlarmTemplateEdit refer to
                // just one template's control.
                ParamStkPanel.Children.Clear();

                // Passes -1 as the condition ID in add mode; if the factory returns null, the
                // panel stays empty and m_UCAlarmTemplateEdit is null.
                m_UCAlarmTemplateEdit = AlarmTemplateControlTool.GetControl(alarmtemp.Id, m_AlarmCondition != null ? m_AlarmCondition.Id : -1, m_DataNode, m_ParamList, false);
                if (m_UCAlarmTemplateEdit != null)
                {
                    ParamStkPanel.Children.Add(m_UCAlarmTemplateEdit);
                }
            }
        }

        UCAlarmTemplateBase m_UCAlarmTemplateEdit = null;

        /// <summary>
        /// Checks the name for non-blank text, then each time box in order; a time must parse as an
        /// int in 0 to 10000 inclusive, so "-1" and "10001" both fail. Each valid time is written
        /// to its property at once, so an earlier property can be updated even when a later box
        /// fails.
        /// </summary>
        private bool IsValid()
        {
            string text = "";
            if (this.txtName.Text.Trim() == "")
            {
                text = Services.Text.GetText("AddCustomAlarmCondition.PlsInputName", this);
                UiMessageBox.ShowDialog(text);
              
                return false;
            }

            int tempNumb;
            if (!Int32.TryParse(this.txtDelayTime.Text, out tempNumb))
            {
                text = Services.Text.GetText("AddCustomAlarmCondition.DelayTimeError", this);
                UiMessageBox.ShowDialog(text);
                return false;
            }
            if (tempNumb < 0 || tempNumb > 10000)
            {
                text = Services.Text.GetText("AddCustomAlarmCondition.DelayTimeError", this);
                UiMessageBox.ShowDialog(text);
                return false;
            }
            DelayTime = tempNumb;

            if (!Int32.TryParse(this.txtToImportant.Text, out tempNumb))
            {
                text = Services.Text.GetText("AddCustomAlarmCondition.TimeToImportError", this);
                UiMessageBox.ShowDialog(text);
                return false;
            }
            if (tempNumb < 0 || tempNumb > 10000)
            {
                text = Services.Text.GetText("AddCustomAlarmCondition.TimeToImportError", this);
                UiMessageBox.ShowDialog(text);
                return false;
            }
            TimeToImportant = tempNumb;

            if (!Int32.TryParse(this.txtToUrgent.Text, out tempNumb))
            {
                text = Services.Text.GetText("AddCustomAlarmCondition.TimeToUrgentError", this);
                UiMessageBox.ShowDialog(text);
                return false;
            }
            if (tempNumb < 0 || tempNumb > 10000)
            {
                text = Services.Text.GetText("AddCustomAlarmCondition.TimeToUrgentError", this);
                UiMessageBox.ShowDialog(text);
                return false;
            }
            TimeToUrgent = tempNumb;

            return true;
        }

        /// <summary>
        /// Wraps each string of the editor's AlarmTemplateArgs in a UiParamInfo with only Param
        /// set, keeping their order; without an editor it returns an empty array.
        /// </summary>
        private UiParamInfo[] GetParamConditionInfo()
        {
            List<UiParamInfo> pRetList = new List<UiParamInfo>();
            if (m_UCAlarmTemplateEdit != null)
            {
                UiParamInfo tempParamInfo = new UiParamInfo();
                foreach (string param in m_UCAlarmTemplateEdit.AlarmTemplateArgs)
                {
                    tempParamInfo = new UiParamInfo();
                    tempParamInfo.Param = param;
                    pRetList.Add(tempParamInfo);
                }
            }

            return pRetList.ToArray();
        }

        /// <summary>
        /// 确定根据数据验证
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order: template selected, field validation, alarm class selected, then
            // device points. The public properties are already assigned when the class or device
            // check keeps the dialog open.
            var selectedItem = combAlarmTemplate.SelectedItem as UiAlarmTemplate;
            if (selectedItem == null)
            {
                string text = Services.Text.GetText("AddCustomAlarmCondition.InputTemplate", this);
                UiMessageBox.ShowDialog(text);
                return;
            }
            if (!IsValid())
            {
                return;
            }

            this.nAlarmClass = selectedItem.AlarmClass;
            this.TemplateID = selectedItem.Id;
            this.FullName = txtName.Text;
            this.Desc = txtDesc.Text;
            this.ParamInfo = GetParamConditionInfo();
            // When no alarm class is selected, SelectedValue is null and the dialog stays open.
            if (combAlarmTypes.SelectedValue == null)
            {
                return;
            }
            // The cast relies on SelectedValuePath being "Id" and on the Id values being ints.
            this.nAlarmTypeID = (int)combAlarmTypes.SelectedValue;
            try
            {
                // If no editor control was created, this member access throws and the catch shows
                // the same device-point message as an empty list does.
                m_DeviceIds = m_UCAlarmTemplateEdit.DeviceID;
                if (m_DeviceIds == null || m_DeviceIds.Count == 0)
                {
                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("AddCustomAlarmCondition.InputDevicePoints", this));
                    return;
                }
            }
            catch
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("AddCustomAlarmCondition.InputDevicePoints", this));
                return;
            }
            // This is the only place DialogResult is set to OK; every failed check returns before
            // reaching it.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 点击取消按钮
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult, so the caller does not get OK.
            this.Close();
        }

        private void chkConditionIsEnable_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Opens the alarm class management dialog on the first server communication, and does
        /// nothing if there is none or it is not open. Afterwards the class list is fetched again
        /// and rebound, but no item is reselected, so OK then requires the user to pick a class.
        /// </summary>
        private void imgSet_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var commList = SyvoRo.Data.ServerManager.GlobalServerManager.Communications;
            if (commList != null && commList.Count > 0)
            {
                UiServerTcpCommunication comm = commList[0];
                if (comm.IsOpen)
                {
                    var view = new CustomAlarmClassManageDialog { Communicator = comm };
                    view.ShowDialog((obj, args) =>
                    {
                        AlarmDataUtility.Singleton.GetAlarmClassList(MachineCode, alarmList =>
                        {
                            combAlarmTypes.ItemsSource = alarmList;
                            combAlarmTypes.DisplayMemberPath = "FullName";
                            combAlarmTypes.SelectedValuePath = "Id";
                        });
                    }, false, false);
                }
            }
            
        }
    }
}
