/*
 * One dialog serves both adding and editing a report category, chosen by whether a ReportType is
 * passed. The constructor builds the layout in code and, in edit mode, fills in the current name
 * and description. OK checks the name and then either creates a ReportType with a fresh key and
 * saves it through InformationCardHelper.AddReportType, or passes the existing one with the new
 * values to UpdateReportType. Only a successful save closes the dialog with OK. A failed save
 * shows a message and leaves the dialog open.
 */
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.ReportManage
{
    /// <summary>
    /// Adds a report category, or renames and describes an existing one.
    /// </summary>
    public class ReportTypeEditDialog : BasePopupDialog
    {
        /// <summary>
        /// Null means add mode. Otherwise it is the category being edited, and btnOK_Click hands it
        /// to UpdateReportType.
        /// </summary>
        private ReportType m_reportType;
        private TextBox txtName = new TextBox { Margin = new Thickness(5) };
        private TextBox txtDescription = new TextBox { Margin = new Thickness(5), Height = 60, TextWrapping = TextWrapping.Wrap, AcceptsReturn = true };

        public ReportTypeEditDialog()
            : this(null)
        {
        }

        public ReportTypeEditDialog(ReportType reportType)
        {
            m_reportType = reportType;
            // The header key depends on the mode, so the add and edit titles can differ.
            Header = MultiLanguageHelper.GetMultiLanguage(reportType == null ? "ReportTypeEditDialog.AddHeader" : "ReportTypeEditDialog.EditHeader", this);
            Width = 360;
            Height = 240;

            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = MultiLanguageHelper.GetMultiLanguage("ReportTypeEditDialog.Name", this), Margin = new Thickness(5, 5, 5, 0) });
            panel.Children.Add(txtName);
            panel.Children.Add(new TextBlock { Text = MultiLanguageHelper.GetMultiLanguage("ReportTypeEditDialog.Description", this), Margin = new Thickness(5, 5, 5, 0) });
            panel.Children.Add(txtDescription);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button btnOK = new Button { Content = MultiLanguageHelper.GetMultiLanguage("Common.OK", this), Width = 70, Margin = new Thickness(5) };
            btnOK.Click += new RoutedEventHandler(btnOK_Click);
            Button btnCancel = new Button { Content = MultiLanguageHelper.GetMultiLanguage("Common.Cancel", this), Width = 70, Margin = new Thickness(5) };
            btnCancel.Click += (sender, e) => DialogResult = DialogResult.Cancel;
            buttons.Children.Add(btnOK);
            buttons.Children.Add(btnCancel);
            panel.Children.Add(buttons);
            Content = panel;

            // Prefills the fields only in edit mode. In add mode both boxes start empty.
            if (reportType != null)
            {
                txtName.Text = reportType.TypeName;
                txtDescription.Text = reportType.Description;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Only the name is trimmed and checked. The description is saved exactly as typed and
            // may be empty.
            string name = txtName.Text.Trim();
            if (name.Length == 0)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ReportTypeEditDialog.NameEmpty", this));
                return;
            }
            bool success;
            if (m_reportType == null)
            {
                ReportType reportType = new ReportType();
                reportType.TypeKey = NewTypeKey();
                reportType.TypeName = name;
                reportType.Description = txtDescription.Text;
                // Categories made here are never marked inherent.
                reportType.IsInherent = false;
                success = InformationCardHelper.AddReportType(reportType);
            }
            else
            {
                // Passes the original object along with the new values. How it is changed is left
                // to the helper.
                success = InformationCardHelper.UpdateReportType(m_reportType, name, txtDescription.Text);
            }
            if (success)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                // On failure DialogResult stays unset, so the user can correct the input and try
                // again.
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ReportTypeEditDialog.SaveFail", this));
            }
        }

        /// <summary>
        /// One more than the largest numeric key; "0" and "1" are the tree's own tags, so keys start
        /// at 2.
        /// </summary>
        private static string NewTypeKey()
        {
            // Starts at 1 so the result is never below 2. Non-numeric keys are skipped, and keys
            // of 1 or less never raise the maximum. For keys "0", "1", "5" and "x" the maximum is
            // 5 and the result is "6". With no categories it is "2".
            int key = 1;
            foreach (ReportType reportType in InformationCardHelper.m_ReportTypeList)
            {
                int value;
                if (int.TryParse(reportType.TypeKey, out value) && value > key)
                {
                    key = value;
                }
            }
            return (key + 1).ToString();
        }
    }
}
