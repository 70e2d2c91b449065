/*
 * Hosts a MapCtrlEx named mapCtrl, exposes it through MapControl, and passes the control's
 * rendered size to the map canvas once loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Security.Cryptography;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// CustomSimplenessPanelControl.xaml 的交互逻辑
    /// </summary>
    public partial class CustomSimplenessPanelControl : System.Windows.Controls.UserControl
    {
        public CustomSimplenessPanelControl()
        {
            this.InitializeComponent();
            // The size is set on Loaded because RenderSize is only measured after layout and is
            // still zero in the constructor.
            this.Loaded += new RoutedEventHandler(CustomSimplenessPanelControl_Loaded);
        }


        private void CustomSimplenessPanelControl_Loaded(object sender, RoutedEventArgs e)
        {
            mapCtrl.mMapCanvas.SetBackSize(this.RenderSize);
        }

        public MapCtrlEx MapControl
        {
            get { return mapCtrl; }
        }

    }
}
