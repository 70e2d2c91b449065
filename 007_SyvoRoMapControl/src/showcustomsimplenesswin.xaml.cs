/*
 * A popup dialog that hosts a ShowCustomSimplenessControl in its showCustomSimpleness content
 * area. It takes its header from the multi-language resources, and at runtime it takes the
 * MapDialog style.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using VCom.Windows;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    /// <summary>
    /// 图元配置界面
    /// </summary>
    public partial class ShowCustomSimplenessWin : BasePopupDialog
    {
        public ShowCustomSimplenessWin()
        {
            InitializeComponent();
            // The header text is looked up from the ShowCustomSimplenessWin.Header resource key.
            this.Header = MultiLanguageHelper.GetMultiLanguage("ShowCustomSimplenessWin.Header",this);
        }

        protected override void LoadResources()
        {
            // The style is skipped in the designer so that the designer does not call
            // StyleManager.
            if (!DesignerProperties.GetIsInDesignMode(this))
                    Style = StyleManager.GetStyle("MapDialog");
        }

        /// <summary>
        /// 设置图元
        /// </summary>
        public ShowCustomSimplenessControl SimplenessControl
        {
            get
            {
                // Returns null when the hosted content is empty or is of another type.
                return showCustomSimpleness.Content as ShowCustomSimplenessControl;
            }
            set
            {
                showCustomSimpleness.Content = value;
            }
        }
    }
}
