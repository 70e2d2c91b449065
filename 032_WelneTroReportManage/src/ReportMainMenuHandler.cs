/*
 * Carries out the report tab's main-menu commands. View switching and import are forwarded through
 * ReportManage's static delegates, which ReportArea subscribes to, and do nothing while no handler
 * is attached. The management and export commands open dialogs. SetReportCondition loads a named
 * DLL by reflection, creates the named BasePEMReportCondition subclass and calls its
 * SetReportCondition, logging each failure through TestHelper instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;
using System.Runtime.Serialization.Formatters.Binary;

namespace WelneTro.ReportManage
{
    public class ReportMainMenuHandler : BaseTabMainMenuHandler
    {
        public ReportMainMenuHandler(string fileName) : base(fileName)
        {
           
        }
       
        /// <summary>
        /// Value 1 selects the list view and 0 the icon view, matching ReportArea's context menu.
        /// </summary>
        public void ShowList()
        {
            if (ReportManage.ReportViewChanged != null)
            {
                ReportManage.ReportViewChanged(1);
            }
        }

        public void ShowIcon()
        {
            if (ReportManage.ReportViewChanged != null)
            {
                ReportManage.ReportViewChanged(0);
            }
        }

        /// <summary>
        /// Reports saved with a template; the catalogue is reloaded once the dialog closes, and the
        /// report area with it.
        /// </summary>
        public void ManageReportItem()
        {
            new ReportItemManageDialog().ShowDialog();
            InformationCardHelper.GetReportTypes();
            InformationCardHelper.GetReportModel();
        }

        /// <summary>
        /// Exports saved reports to a *.data file.
        /// </summary>
        public void ExportCustomReport()
        {
            new CustomReportTemplates().ShowDialog();
        }

        /// <summary>
        /// Imports the reports of a *.data export into the report area's catalogue.
        /// </summary>
        public void ImportCustomReport()
        {
            if (ReportManage.ImportReportList != null)
            {
                ReportManage.ImportReportList();
            }
        }

        /// <summary>
        /// datas must hold a non-blank ClassType (a type's full name) and a non-blank DLLName (a
        /// file name without .dll, resolved in the application's base directory). Example: DLLName
        /// "Cond" loads BaseDirectory + "Cond.dll". The type needs a public parameterless
        /// constructor and must derive from BasePEMReportCondition.
        /// </summary>
        public void SetReportCondition(Dictionary<string, string> datas)
        {
            const string cClassTypeKey = "ClassType";
            const string cDllNameKey = "DLLName";

            if ((datas == null) || (!datas.ContainsKey(cClassTypeKey)) || (!datas.ContainsKey(cDllNameKey)))
            {
                TestHelper.OutputMsg("动环设置报表查询条件出错：没有参数 ClassType DLLName设置", true);
                return;
            }

            string className = datas[cClassTypeKey];
            string dllName = datas[cDllNameKey];

            if (string.IsNullOrWhiteSpace(className) || string.IsNullOrWhiteSpace(dllName))
            {
                TestHelper.OutputMsg("动环设置报表查询条件出错： ClassType 或 DLLName为空", true);
                return;
            }

            try
            {
                string currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string filePath = Path.Combine(currentDirectory, dllName + ".dll");
                Assembly assembly = Assembly.LoadFrom(filePath);

                if (assembly == null)
                {
                    TestHelper.OutputMsg("动环设置报表查询条件出错： 未能加载程序集" + dllName, true);
                    return;
                }

                Type classType = assembly.GetType(className);

                if (classType == null)
                {
                    TestHelper.OutputMsg("动环设置报表查询条件出错： 未能获取类型" + className, true);
                    return;
                }

                // An empty Type array finds only a public parameterless instance constructor.
                ConstructorInfo constructorInfoObj = classType.GetConstructor(new Type[] { });

                if (constructorInfoObj == null)
                {
                    TestHelper.OutputMsg("动环设置报表查询条件出错： 未能获取构造函数", true);
                    return;
                }

                // The as cast yields null when the created object is not a BasePEMReportCondition,
                // which is logged below.
                BasePEMReportCondition reportCondition = constructorInfoObj.Invoke(null) as BasePEMReportCondition;

                if (reportCondition == null)
                {
                    TestHelper.OutputMsg("动环设置报表查询条件出错： 创建实例失败", true);
                    return;
                }

                reportCondition.SetReportCondition();
            }
            catch (Exception ex)
            { 
                // Exceptions from loading, construction or the condition's own SetReportCondition
                // all end here, with the DLL and class names in the log.
                TestHelper.OutputMsg("反射东环报表查询条件配置类" + dllName +"_"+className + "出错：" + ex.Message,true);
            }
        }


        public void ReportOutPutConfigure()
        {
          
             
        }
    }
}
