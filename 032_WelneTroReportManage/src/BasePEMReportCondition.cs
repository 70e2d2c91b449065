/*
 * Abstract base for the classes that ReportMainMenuHandler.SetReportCondition creates by
 * reflection and then runs.
 */
using System.Windows;
using WelneTro;
using WelneTro.ReportManage;

namespace WelneTro.ReportManage 
{
    public abstract class BasePEMReportCondition
    {
        public abstract void SetReportCondition();
    }
}
