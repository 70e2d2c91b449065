/*
 * Lists every report category held in InformationCardHelper.m_ReportTypeList and lets the user
 * add, edit and delete categories. Adding and editing go through ReportTypeEditDialog, and an OK
 * result refreshes either the list from the shared category list or the edited row. Deleting asks
 * for confirmation, then passes the selected categories that are not built in to
 * InformationCardHelper.DeleteReportType. The selected rows are removed only if that call returns
 * true. Delete is enabled when at least one row is selected, and edit only when exactly one is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SyvoRo.Windows.Controls;
using WelneTro.Services;
using WelneTro.Utility.MultiLanguage;
using VCom.Windows;
using DialogResult = VCom.Windows.DialogResult;
using WelneTro.UiMessage;

namespace WelneTro.ReportManage
{
    public partial class ReportTypeManageDialog : BasePopupDialog
    {
        public ReportTypeManageDialog()
        {
            InitializeComponent();
            Init();

            this.Header = MultiLanguageHelper.GetMultiLanguage("ReportTypeManageDialog.Header", this);
        }

        /// <summary>
        /// Fills the list once from the shared category list. Later additions reach the list only
        /// through btnAdd_Click.
        /// </summary>
        private void Init()
        {
            this.lbReportTypeList.SelectedItemsChanged += new EventHandler<EventArgs>(lbReportTypeList_SelectedItemsChanged);
            this.lbReportTypeList.AddField(MultiLanguageHelper.GetMultiLanguage("ReportTypeManageDialog.Name", this), "DataItem.TypeName", 60);
            this.lbReportTypeList.AddField(MultiLanguageHelper.GetMultiLanguage("ReportTypeManageDialog.Description", this), "DataItem.Description", 60);
            foreach (var item in InformationCardHelper.m_ReportTypeList)
            {
                lbReportTypeList.SetItem(item, false);
            }
        }

        /// <summary>
        /// Delete needs at least one selected category. Edit needs exactly one, because
        /// btnEdit_Click only opens the first selected row.
        /// </summary>
        private void lbReportTypeList_SelectedItemsChanged(object sender, EventArgs e)
        {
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

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            ReportTypeEditDialog frm = new ReportTypeEditDialog();
            frm.ShowDialog(delegate(object senderx, UiWindowStateChangedEventArgs args)
            {
                if (frm.DialogResult == DialogResult.OK)
                {
                    // Appends each category in the shared list that is not yet a row, so whatever
                    // now appears there shows up without repeating rows already listed.
                    foreach (var item in InformationCardHelper.m_ReportTypeList)
                    {
                        if (!this.lbReportTypeList.DataItems.Contains(item))
                        {
                            lbReportTypeList.SetItem(item, false);
                        }
                    }
                }
            }, false, false);
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            UiMessageBox.OKAndCanelEvenTreatment FUNFireEventExample=null;
            if (lbReportTypeList.SelectedItems.Count > 0)
            {
                string msgstr = MultiLanguageHelper.GetMultiLanguage("ReportTypeManageDialog.IsDeleteReportType", this);
                string title= MultiLanguageHelper.GetMultiLanguage("ReportTypeManageDialog.Tip", this);
                UiMessageButtons but= UiMessageButtons.OKCancel;

                // The deletion is wrapped in a callback that the message box runs with the user's
                // answer. Only OK deletes anything, and nothing is asked when no row is selected.
                if (FUNFireEventExample == null)
                {
                    FUNFireEventExample = delegate(DialogResult result)
                    {
                        if (result == DialogResult.OK)
                        {
                            // Keyed by TypeKey, so a category that appears twice in the selection
                            // is collected only once.
                            Dictionary<string, ReportType> reportTypeDic = new Dictionary<string, ReportType>();
                            foreach (var item in lbReportTypeList.SelectedItems)
                            {
                                ReportType reportType = item.DataItem as ReportType;
                                if (reportType != null)
                                {
                                    if (reportTypeDic.Keys.Contains(reportType.TypeKey))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        // Built-in categories are unchecked in the list instead of
                                        // being collected, so they are never passed to
                                        // DeleteReportType.
                                        if (reportType.IsInherent)
                                        {
                                            item.IsChecked = false;
                                        }
                                        else
                                        {
                                            reportTypeDic.Add(reportType.TypeKey, reportType);
                                        }
                                    }
                                }
                            }
                            // When nothing deletable was collected, for example because only
                            // built-in categories were selected, the same failure message is shown
                            // as when DeleteReportType returns false. In both cases no row is
                            // removed.
                            if (reportTypeDic.Count > 0)
                            {
                                if (InformationCardHelper.DeleteReportType(reportTypeDic))
                                {
                                    this.lbReportTypeList.DeleteSelectedItem();
                                }
                                else
                                {
                                    UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ReportTypeManageDialog.DeleteFail", this), null);
                                }
                            }
                            else
                            {
                                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("ReportTypeManageDialog.DeleteFail", this), null);
                            }
                        }
                    };
                }
                UiMessageBox.ShowDialog(msgstr, title, but, FUNFireEventExample);
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Only the first selected row is edited, and the edit dialog receives that ReportType
            // object itself.
            if (lbReportTypeList.SelectedItems.Count > 0)
            {
                ReportType reportType = lbReportTypeList.SelectedItems[0].DataItem as ReportType;
                if (reportType != null)
                {
                    ReportTypeEditDialog frm = new ReportTypeEditDialog(reportType);
                    frm.ShowDialog(delegate(object senderx, UiWindowStateChangedEventArgs args)
                    {
                        if (frm.DialogResult == DialogResult.OK)
                        {
                            // After an OK edit, the row is given its ReportType again so it can
                            // redisplay the name and description from it.
                            lbReportTypeList.SelectedItems[0].DataItem = reportType;
                        }
                    }, false, false);

                }
            }
        }

        /// <summary>
        /// Closes the dialog without setting DialogResult.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
