/*
 * Dialog that lists custom report cards and exports the chosen ones to a binary file. Construction
 * fills the list from InformationCardHelper.m_AllReportInfoList, keeping only cards that carry a
 * parent library name. On export, each selected card is matched to the first report type in
 * InformationCardHelper.m_ReportTypeList whose report keys include it. The card is then copied
 * into a ReportExportEntity together with its template XML and the first server connection's
 * workstation type, and the whole list is serialized with BinaryFormatter. Both helper collections
 * must already be loaded before the dialog is opened or used for export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VCom.Windows;
using WelneTro.Services;
using SyvoRo.Windows.Controls;
using WelneTro.UiMessage;
using static SyvoRo.Data.ServerManager;
using System.Xml;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using WelneTro.Utility.MultiLanguage;

namespace WelneTro.ReportManage
{
    /// <summary>
    /// CustomReportTemplates.xaml 的交互逻辑
    /// </summary>
    public partial class CustomReportTemplates : BasePopupDialog
    {
        public CustomReportTemplates()
        {
            InitializeComponent();

            // Init runs after InitializeComponent because it fills lbReportTypeList, which exists
            // only once the XAML has been loaded.
            this.Init();

            this.Header = MultiLanguageHelper.GetMultiLanguage("CustomReportTemplates.ExportCustomReport", this);
        }

        private void Init()
        {
            this.lbReportTypeList.AddField(MultiLanguageHelper.GetMultiLanguage("CustomReportTemplates.Name", this), "DataItem.ReportName", 60);
            this.lbReportTypeList.AddField(MultiLanguageHelper.GetMultiLanguage("CustomReportTemplates.Description", this), "DataItem.Description", 60);

            // Enumerates the shared card list directly, so InformationCardHelper.GetReportModel
            // must have run first, or this loop throws on a null list. Cards whose
            // ParentLibraryName is empty are left out, so only cards carrying a parent library
            // appear.
            foreach (InformationCard card in InformationCardHelper.m_AllReportInfoList)
            {
                if (!string.IsNullOrEmpty(card.ParentLibraryName))
                {
                    lbReportTypeList.SetItem(card, false);
                }
            }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Export needs at least one selected row; with none, a tip is shown and no file dialog
            // opens.
            if (lbReportTypeList.SelectedDataItem.Count == 0)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("CustomReportTemplates.ChooiceTips", this));
                return;
            }

            ExportReportList();
        }

        /// <summary>
        /// Reassigned on every export to the first server connection; it supplies the workstation
        /// type written into each entity.
        /// </summary>
        private UiServerTcpCommunication m_communication;

        /// <summary>
        /// 导出报表
        /// </summary>
        private void ExportReportList()
        {
            // With no server connection there is no workstation type to record, so export ends
            // silently without any message.
            if (GlobalServerManager.Communications.Count == 0)
            {
                return;
            }

            m_communication = GlobalServerManager.Communications[0];

            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Filter = " 报表导出文件(*.data)|*.data";

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string exportFilePath = dlg.FileName;
                if (string.IsNullOrEmpty(exportFilePath))
                    return;

                List<ReportExportEntity> exportEntities = new List<ReportExportEntity>();
                // Each selected card yields at most one entity: the inner loop breaks at the first
                // report type listing the card's key, and a card listed under no type is skipped
                // entirely.
                foreach (InformationCard card in lbReportTypeList.SelectedDataItem)
                {
                    foreach (ReportType reportType in InformationCardHelper.m_ReportTypeList)
                    {
                        if (reportType.ReportKeys.Contains(card.ReportKey))
                        {
                            ReportExportEntity entity = new ReportExportEntity();
                            entity.Name = card.Name;
                            entity.LibraryName = card.LibraryName;
                            entity.ReportKey = card.ReportKey;
                            entity.ReportName = card.ReportName;
                            entity.Title = card.Title;
                            entity.ParentLibraryName = card.ParentLibraryName;
                            entity.TemplatePath = card.TemplatePath;
                            // Keeps only the text after the last backslash, e.g. an ImageURL
                            // ending in \Report\chart.png is exported as chart.png; with no
                            // backslash, LastIndexOf gives -1, so the whole string is kept.
                            entity.ImageURL = card.ImageURL.Substring(card.ImageURL.LastIndexOf(@"\") + 1);
                            entity.ExportWorkStationType = m_communication.WorkStationType.ToString();
                            entity.ExportReportTypeKey = reportType.TypeKey;
                            entity.Description = card.Description;
                            //读取内容
                            if (File.Exists(entity.TemplatePath))
                            {
                                // The template is read and stored as its full XML text, so the
                                // export file carries the template itself; when the template file
                                // is missing, ReportTemplateContent stays unset.
                                var xmlDoc = new XmlDocument();
                                xmlDoc.XmlResolver = null;
                                xmlDoc.Load(entity.TemplatePath);
                                entity.ReportTemplateContent = xmlDoc.InnerXml;
                            }

                            exportEntities.Add(entity);
                            break;
                        }
                    }
                }

                // An empty result writes nothing, so no file is created or overwritten; otherwise
                // FileMode.Create replaces any existing file at the chosen path.
                if (exportEntities.Count > 0)
                {
                    using (FileStream fileStream = new FileStream(exportFilePath, FileMode.Create))
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Serialize(fileStream, exportEntities);
                        UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("CustomReportTemplates.Tip", this));
                    }
                }
            }
        }
        
         /// <summary>
         /// Closes without exporting; a successful export does not close the dialog by itself.
         /// </summary>
         private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
