/*
 * Provides a popup dialog that edits one integer together with its text description. The value,
 * the description, an editable flag and a minimum and maximum are dependency properties, so they
 * can be bound and their defaults come from the registration metadata. OK closes the dialog only
 * when m_valueEditor reports a valid masked value; otherwise a message box is shown and the dialog
 * stays open. Cancel closes it at once, and the help button is hidden as soon as the dialog is
 * built.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;

using VCom.Windows;
using VCom.Windows.Controls;
using VCom.Windows.Controls.Editor;
using WelneTro.Utility.MultiLanguage;
using WelneTro.Services;

#endregion

namespace SyvoRo.WorkStation.DeviceManager
{
    /// <summary>
    /// 描述 设备点设置时存储项目的数值
    /// </summary>
    public partial class IntValueDescriptionDialog : BasePopupDialog
    {

        /// <summary>
        /// 判断 数值是否可编辑 的依赖属性
        /// </summary>
        public static readonly DependencyProperty IsValueEditableProperty
            = DependencyProperty.Register("IsValueEditable", typeof(bool), typeof(IntValueDescriptionDialog),
            new UIPropertyMetadata(true));

        /// <summary>
        /// 数值的依赖属性
        /// </summary>
        public static readonly DependencyProperty IntValueProperty
            = DependencyProperty.Register("IntValue", typeof(int), typeof(IntValueDescriptionDialog),
            new UIPropertyMetadata(0));

        /// <summary>
        /// 数值描述的依赖属性
        /// </summary>
        public static readonly DependencyProperty ValueDescriptionProperty
            = DependencyProperty.Register("ValueDescription", typeof(string), typeof(IntValueDescriptionDialog),
            new UIPropertyMetadata(""));


        /// <summary>
        /// 最小值的依赖属性
        /// </summary>
        public static readonly DependencyProperty MinValueProperty
            = DependencyProperty.Register("MinValue", typeof(int), typeof(IntValueDescriptionDialog),
            new UIPropertyMetadata(Int32.MinValue));

        /// <summary>
        /// 最大值的依赖属性
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty
            = DependencyProperty.Register("MaxValue", typeof(int), typeof(IntValueDescriptionDialog),
            new UIPropertyMetadata(Int32.MaxValue));

        /// <summary>
        /// 构造方法
        /// </summary>
        public IntValueDescriptionDialog()
        {
            InitializeComponent();

            // The help button is collapsed here, so its click handler can only run if something
            // makes it visible again.
            btnHelp.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 判断 数值是否可编辑
        /// </summary>
        public bool IsValueEditable
        {
            // Defaults to true from the registration metadata.
            get { return (bool)GetValue(IsValueEditableProperty); }
            set { SetValue(IsValueEditableProperty, value); }
        }

        /// <summary>
        /// 描述整数值
        /// </summary>
        public int IntValue
        {
            // Defaults to 0. Reading and writing go through the WPF property system, so a value
            // set by a binding is what callers read back after OK.
            get { return (int)GetValue(IntValueProperty); }
            set { SetValue(IntValueProperty, value); }
        }

        /// <summary>
        /// 数值的描述
        /// </summary>
        public string ValueDescription
        {
            get { return (string)GetValue(ValueDescriptionProperty); }
            set { SetValue(ValueDescriptionProperty, value); }
        }


        /// <summary>
        /// 最小值
        /// </summary>
        public int MinValue
        {
            // Defaults to Int32.MinValue, so with no bound set the whole int range is allowed at
            // the low end.
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }


        /// <summary>
        /// 最大值
        /// </summary>
        public int MaxValue
        {
            // Defaults to Int32.MaxValue, which together with MinValue's default leaves the value
            // unbounded unless a caller narrows it.
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// 帮助事件
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            HelpService.Help.ShowHelp(this, "");
        }

        /// <summary>
        /// 点击取消按钮
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is what closes the dialog, and Cancel lets the caller ignore
            // any edits.
            this.DialogResult = VCom.Windows.DialogResult.Cancel;
        }

        /// <summary>
        /// 点击确定按钮
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // GetMaskValue reports a long, so the check covers a range wider than int.
            long tmpValue;

            // A false result means the editor's text could not be read as a value within its mask
            // and bounds, so the warning is shown and DialogResult stays unset, which keeps the
            // dialog open for correction.
            if (!m_valueEditor.GetMaskValue(out tmpValue))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("IntValueDescriptionDialog.ValueTooMuchOrTooLess", this), MultiLanguageHelper.GetMultiLanguage("Common.MsgBoxTitle.Tip"), UiMessageIcons.Exclamation);
            }
            else
            {
                // OK is set only after the editor's value has passed the check above.
                this.DialogResult = VCom.Windows.DialogResult.OK;
            }
        }


    }

}
