/*
 * Lets the user make a saved report from a built-in report and an XML template file. The
 * constructor builds the whole layout in code. The report box lists only the cards in
 * InformationCardHelper.m_AllReportInfoList that have no TemplatePath. The browse button fills the
 * read-only template box. OK checks the three inputs, appends one new card to SelectedItems and
 * sets DialogResult to OK. The caller reads SelectedItems after the dialog closes with OK.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using SyvoRo.Windows.Controls;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;
using DialogResult = VCom.Windows.DialogResult;

namespace WelneTro.ReportManage
{
    /// <summary>
    /// Makes a saved report: a built-in report and a template file saved from its window. The new
    /// card's LibraryName is the template file, its ParentLibraryName the report's class.
    /// </summary>
    public class ReportItemSelectDialog : BasePopupDialog
    {
        /// <summary>
        /// Filled only by btnOK_Click, which adds one card per accepted OK. SelectedItems returns
        /// this same list, not a copy.
        /// </summary>
        private List<InformationCard> m_selectedItems = new List<InformationCard>();
        /// <summary>
        /// DisplayMemberPath makes each entry show the card's ReportName.
        /// </summary>
        private ComboBox cmbReports = new ComboBox { Margin = new Thickness(5), DisplayMemberPath = "ReportName" };
        private TextBox txtName = new TextBox { Margin = new Thickness(5) };
        /// <summary>
        /// Read-only, so the user can only change the path through btnBrowse_Click. Code can still
        /// set Text.
        /// </summary>
        private TextBox txtTemplate = new TextBox { Margin = new Thickness(5), IsReadOnly = true };

        public ReportItemSelectDialog()
        {
            Header = MultiLanguageHelper.GetMultiLanguage("ReportItemSelectDialog.Header", this);
            Width = 420;
            Height = 280;

            // Saved reports have a TemplatePath, so this filter leaves them out. A saved report
            // therefore cannot be chosen as the parent of another saved report.
            List<InformationCard> reports = new List<InformationCard>();
            foreach (InformationCard card in InformationCardHelper.m_AllReportInfoList)
            {
                if (string.IsNullOrEmpty(card.TemplatePath))
                {
                    reports.Add(card);
                }
            }
            cmbReports.ItemsSource = reports;
            // Selects the first built-in report. If the list is empty nothing is selected, and
            // btnOK_Click then shows the incomplete message.
            cmbReports.SelectedIndex = 0;

            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = MultiLanguageHelper.GetMultiLanguage("ReportItemSelectDialog.Report", this), Margin = new Thickness(5, 5, 5, 0) });
            panel.Children.Add(cmbReports);
            panel.Children.Add(new TextBlock { Text = MultiLanguageHelper.GetMultiLanguage("ReportItemSelectDialog.Name", this), Margin = new Thickness(5, 5, 5, 0) });
            panel.Children.Add(txtName);
            panel.Children.Add(new TextBlock { Text = MultiLanguageHelper.GetMultiLanguage("ReportItemSelectDialog.Template", this), Margin = new Thickness(5, 5, 5, 0) });
            DockPanel templatePanel = new DockPanel();
            Button btnBrowse = new Button { Content = "...", Width = 30, Margin = new Thickness(5) };
            btnBrowse.Click += new RoutedEventHandler(btnBrowse_Click);
            DockPanel.SetDock(btnBrowse, Dock.Right);
            templatePanel.Children.Add(btnBrowse);
            templatePanel.Children.Add(txtTemplate);
            panel.Children.Add(templatePanel);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button btnOK = new Button { Content = MultiLanguageHelper.GetMultiLanguage("Common.OK", this), Width = 70, Margin = new Thickness(5) };
            btnOK.Click += new RoutedEventHandler(btnOK_Click);
            Button btnCancel = new Button { Content = MultiLanguageHelper.GetMultiLanguage("Common.Cancel", this), Width = 70, Margin = new Thickness(5) };
            // Cancel only sets DialogResult and leaves SelectedItems untouched.
            btnCancel.Click += (sender, e) => DialogResult = DialogResult.Cancel;
            buttons.Children.Add(btnOK);
            buttons.Children.Add(btnCancel);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public List<InformationCard> SelectedItems
        {
            get { return m_selectedItems; }
        }

        /// <summary>
        /// Opens a file dialog limited to *.xml. It starts in InformationCardHelper.FILEPATH only
        /// when that folder exists. If the user cancels, the old path stays.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "*.xml|*.xml";
            if (Directory.Exists(InformationCardHelper.FILEPATH))
            {
                dialog.InitialDirectory = InformationCardHelper.FILEPATH;
            }
            if (dialog.ShowDialog() == true)
            {
                txtTemplate.Text = dialog.FileName;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            InformationCard report = cmbReports.SelectedItem as InformationCard;
            // The name is trimmed, so a name of only spaces counts as empty.
            string name = txtName.Text.Trim();
            // All three checks must pass. An empty template box fails File.Exists, so a template
            // is required.
            if (report == null || name.Length == 0 || !File.Exists(txtTemplate.Text))
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ReportItemSelectDialog.Incomplete", this));
                return;
            }
            // The name is used as both ReportName and Title. Description and image come from the
            // chosen built-in report. OpenReportDialog later creates the window from
            // ParentLibraryName because it is non-empty here.
            InformationCard card = new InformationCard();
            card.ReportName = name;
            card.Title = name;
            card.Description = report.Description;
            card.ImageURL = report.ImageURL;
            card.LibraryName = txtTemplate.Text;
            card.ParentLibraryName = report.LibraryName;
            card.TemplatePath = txtTemplate.Text;
            m_selectedItems.Add(card);
            DialogResult = DialogResult.OK;
        }
    }
}
