/*
 * Lets the user pick a report category in a combo box, lists that category's reports that have a
 * template, and adds or deletes those reports. Category and report data come from the shared lists
 * on InformationCardHelper. Choosing a category rebuilds the list, and the list selection decides
 * which buttons are enabled. Adding goes through ReportItemSelectDialog, gives each new report the
 * next free numeric key and saves it under the current category. Deleting asks for confirmation,
 * then removes each report's template and its category relation.
 */
using System;
using SyvoRo.Windows.Controls;
using WelneTro.UiMessage;
using WelneTro.Utility.MultiLanguage;
using WelneTro.Reporting;

namespace WelneTro.ReportManage
{
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using WelneTro.Services;
    using VCom.Windows;

    public partial class ReportItemManageDialog : BasePopupDialog
    {
        public ReportItemManageDialog()
        {
            this.InitializeComponent();
            this.Init();

            this.Header = MultiLanguageHelper.GetMultiLanguage("ReportItemManageDialog.Header", this);
        }

        private void Init()
        {

            // The combo shows each category's TypeName, and its SelectedValue is the TypeKey,
            // which the other handlers read back as a string.
            this.cmbReportTypes.ItemsSource = InformationCardHelper.m_ReportTypeList;
            this.cmbReportTypes.DisplayMemberPath = "TypeName";
            this.cmbReportTypes.SelectedValuePath = "TypeKey";
            this.cmbReportTypes.SelectionChanged += new SelectionChangedEventHandler(cmbReportTypes_SelectionChanged);
            // This is set only after the handler is attached, so that when a category exists,
            // selecting the first one fills the report list as the dialog opens.
            this.cmbReportTypes.SelectedIndex = 0;

            this.lbReportTypeList.SelectedItemsChanged += new EventHandler<EventArgs>(lbReportTypeList_SelectedItemsChanged);
            // The name and description columns use fixed widths of 250 and 480, so auto fit is
            // switched off before they are added.
            this.lbReportTypeList.IsColumWidthAutoFit = false;
            this.lbReportTypeList.AddField(MultiLanguageHelper.GetMultiLanguage("ReportItemManageDialog.Name", this), "DataItem.ReportName", 250);
            this.lbReportTypeList.AddField(MultiLanguageHelper.GetMultiLanguage("ReportItemManageDialog.Description", this), "DataItem.Description", 480);

        }

        private void cmbReportTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change that only removes a selection brings no new category, so the current list
            // is kept as it is.
            if (e.AddedItems.Count < 1)
            {
                return;
            }
            this.lbReportTypeList.Clear();
            string typeKey = this.cmbReportTypes.SelectedValue.ToString();
           
            // A linear search finds the category whose TypeKey matches the selected value. If none
            // matches, the list stays empty after the Clear above.
            ReportType reportType = null;
            foreach (ReportType item in InformationCardHelper.m_ReportTypeList)
            {
                if (item.TypeKey == typeKey)
                {
                    reportType = item;
                    break;
                }
            }

            if (reportType != null)
            {
                foreach(InformationCard card in InformationCardHelper.m_AllReportInfoList)
                {
                    // A report is shown only if its key belongs to the category and it has a
                    // template path. btnDelete_Click applies the same template check before
                    // removing anything.
                    if (reportType.ReportKeys.Contains(card.ReportKey)
                        && !string.IsNullOrEmpty(card.TemplatePath))//Has template
                    {
                        this.lbReportTypeList.SetItem(card, false);
                    }
                }
            }
        }
       
        private void lbReportTypeList_SelectedItemsChanged(object sender, EventArgs e)
        {
            // Delete works on one or more selected reports, while edit needs exactly one.
            if (lbReportTypeList.SelectedItems.Count > 0)
            {
                this.btnDelete.IsEnabled = true;
                if (lbReportTypeList.SelectedItems.Count == 1)
                {
                    this.btnEdit.IsEnabled = true;
                }
                else
                {
                    this.btnEdit.IsEnabled = false;
                }
            }
            else
            {
                this.btnDelete.IsEnabled = false;
                this.btnEdit.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns one more than the largest report key that parses as an integer. Keys that are
        /// not numeric are ignored, and an empty list gives 1. For keys "3", "7" and "x" the result
        /// is 8.
        /// </summary>
        private int GetReportKey()
        {
            int maxKey = 0;
            foreach (InformationCard item in InformationCardHelper.m_AllReportInfoList)
            {
                int key = 0;
                if(int.TryParse(item.ReportKey, out key))
                {
                    if(key>maxKey)
                    {
                        maxKey = key;
                    }
                }
            }

            return ++maxKey;                   
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            ReportItemSelectDialog frm = new ReportItemSelectDialog();
            // The selection dialog reports back through this callback, and nothing is added unless
            // it closed with OK.
            frm.ShowDialog(delegate(object senderX, UiWindowStateChangedEventArgs argX)
            {
                if (frm.DialogResult == DialogResult.OK)
                {
                    foreach (InformationCard item in frm.SelectedItems)
                    {
                        #region Add a report only once when a report with the same name is already listed
                            // A picked report is skipped when any listed item already has the same
                            // LibraryName, so picking it again does not list it twice.
                            List<object> dataItems = this.lbReportTypeList.DataItems;
                            bool exists = false;
                            foreach (object dataItem in dataItems)
                            {
                                if (dataItem is InformationCard)
                                {
                                    if (((InformationCard)dataItem).LibraryName == item.LibraryName)
                                    {
                                        exists = true;
                                    }
                                }
                            }
                            if (exists == true)
                            {
                                continue;
                            }
                        #endregion

                        string asCompletionName = item.LibraryName;//Name                        
                        // The report class is looked up in WelneTro.Reporting.Reports.dll by the
                        // report's LibraryName. If no such type exists, or it is not a
                        // BaseReportWindow, the cast yields null and the set-up call is skipped.
                        Assembly reportAssembly = Assembly.LoadFrom(UiServices.Path.AppPath + "WelneTro.Reporting.Reports.dll");
                        BaseReportWindow reportWindow = reportAssembly.CreateInstance("WelneTro.Reporting.Reports." + asCompletionName) as BaseReportWindow;
                        if (reportWindow!=null)
                        {
                            reportWindow.ConditionDealWithDataMethod();
                        }
                        
                        // A key is computed for each report before it is saved, so the stored item
                        // carries its key.
                        item.ReportKey = GetReportKey().ToString();
                        string fileName = UiServices.Path.WorkStationConfigPath + "\\" + ReportManage.FolderName + "\\AllReport.xml";
                        // The report is first written to AllReport.xml in the workstation config
                        // folder. Only if that call returns false is it written to the file named
                        // by CUSTOMER_FILENAME, and the result of that second call is not checked.
                        if(!InformationCardHelper.AddReportItem(fileName, item, cmbReportTypes.SelectedValue.ToString()))
                        {
                            fileName = InformationCardHelper.CUSTOMER_FILENAME;
                            InformationCardHelper.AddReportItem(fileName, item, cmbReportTypes.SelectedValue.ToString());
                        }
                       
                        // The report is added to the list after the save attempts, whichever file
                        // received it.
                        lbReportTypeList.SetItem(item, false);
                    }
                }
            }, false, false);
        }

        /// <summary>
        /// The delete work is built as a callback and handed to the message box, which runs it with
        /// the user's answer. Nothing is asked when no report is selected.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            #region Use modeless dialog box. Since there is no message event handling, so use inline method

            UiMessageBox.OKAndCanelEvenTreatment FUNFireEventExample=null;
            if (lbReportTypeList.SelectedItems.Count > 0)
            {
                string msgstr = MultiLanguageHelper.GetMultiLanguage("ReportItemManageDialog.IsDeleteReport", this);
                string title = MultiLanguageHelper.GetMultiLanguage("ReportItemManageDialog.Tip", this);
                UiMessageButtons but = UiMessageButtons.OKCancel;

                if (FUNFireEventExample == null)
                {
                    FUNFireEventExample = delegate(DialogResult result)
                    {
                        if (result == DialogResult.OK)
                        {
                            // The loop walks the selection from the end, so that if deleting an
                            // item shrinks SelectedDataItem, the indices still to visit stay
                            // valid. Each card with a template has its template and category
                            // relation removed through InformationCardHelper before its row is
                            // deleted.
                            for (int i = this.lbReportTypeList.SelectedDataItem.Count - 1; i >= 0; i--)
                            {
                                InformationCard card = (InformationCard)this.lbReportTypeList.SelectedDataItem[i];
                                if (!string.IsNullOrEmpty(card.TemplatePath))//Report of configure 
                                {                                
                                    InformationCardHelper.DeleteReportTemplate(card.ReportKey, "");
                                    InformationCardHelper.DeleteReportRelation(card.ReportKey);
                                    this.lbReportTypeList.DeleteItem(card);
                                }
                            }
                        }
                    };
                }

                UiMessageBox.ShowDialog(msgstr, title, but, FUNFireEventExample);
                #endregion
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Accepting only sets DialogResult, because additions and deletions were already
            // passed to InformationCardHelper as they happened.
            this.DialogResult = DialogResult.OK;
        }
    }
}
