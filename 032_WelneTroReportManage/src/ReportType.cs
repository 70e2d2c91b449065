/*
 * Holds one report category: its display name, key, description, the keys of the reports it
 * contains, and whether it is built in. The dialogs bind its TypeName and TypeKey and read
 * ReportKeys to filter reports.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WelneTro.ReportManage
{
    public class ReportType : DependencyObject
    {
        /// <summary>
        /// Starts as an empty list, so a new category has no reports and Contains checks need no
        /// null test unless the setter is given null.
        /// </summary>
        private List<string> m_ReportKeys = new List<string>();
        /// <summary>
        /// New categories count as built in unless set otherwise, and the type management dialog
        /// never passes a built-in one to DeleteReportType.
        /// </summary>
        private bool m_IsInherent = true;

        /// <summary>
        /// Report category name
        /// </summary>
        private string m_TypeName;
        public string TypeName
        {
            get
            {
                return this.m_TypeName;
            }
            set
            {
                this.m_TypeName = value;
            }
        }

        /// <summary>
        /// Report category name key
        /// </summary>
        private string m_TypeKey;
        public string TypeKey
        {
            get
            {
                return this.m_TypeKey;
            }
            set
            {
                this.m_TypeKey = value;
            }
        }

        /// <summary>
        /// Report category description
        /// </summary>
        private string m_Description;

        public string Description
        {
            get
            {
                return this.m_Description;
            }
            set
            {
                this.m_Description = value;
            }
        }

        /// <summary>
        /// Report collection
        /// </summary>
        public List<string> ReportKeys
        {
            get
            {
                return this.m_ReportKeys;
            }
            set
            {
                this.m_ReportKeys = value;
            }
        }

        /// <summary>
        /// Whether the category is built in; built-in categories cannot be deleted
        /// </summary>
        public bool IsInherent
        {
            get
            {
                return this.m_IsInherent;
            }
            set
            {
                this.m_IsInherent = value;
            }
        }
    }
}
