/*
 * Toggle dialog for a digital point. PointValue holds the on/off state, and its change callback
 * swaps DigitalImage between on.png and off.png from the Images\Setting folder under the
 * application base directory. The button sends the inverse state as 1 or 0 through
 * DevicePointControlManager. It flips PointValue only after the server reports success, so the
 * picture follows the confirmed state.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using VCom.Windows;

namespace SyvoRo.DevicePointControl
{
    /// <summary>
    /// DigitalDevicePointDialog.xaml 的交互逻辑
    /// </summary>
    public partial class DigitalDevicePointDialog : BasePopupDialog
    {
        /// <summary>
        /// The change callback runs the image swap on the application dispatcher; if the image file
        /// is missing, DigitalImage keeps its previous picture.
        /// </summary>
        public static readonly DependencyProperty PointValueProperty = DependencyProperty.Register(
           "PointValue", typeof(bool), typeof(DigitalDevicePointDialog), new UIPropertyMetadata(false, (obj, args) => {
                   DigitalDevicePointDialog dialog = obj as DigitalDevicePointDialog;
                   if (dialog != null)
                   {
                       Application.Current.Dispatcher.Invoke(new Action(() => {
                           string imagePath = "";
                           if (dialog.PointValue)
                           {
                               imagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Images\Setting", "on.png");
                           }
                           else
                           {
                               imagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Images\Setting", "off.png");
                           }
    
                           if (File.Exists(imagePath))
                           {
                               BitmapImage image = new BitmapImage(new Uri(imagePath));
                               dialog.DigitalImage = image;
                           }
                       }));
                   }
               }));

        /// <summary>
        /// 点值
        /// </summary>
        public bool PointValue
        {
            get { return (bool)GetValue(PointValueProperty); }
            set { SetValue(PointValueProperty, value); }
        }

        public static readonly DependencyProperty DigitalImageProperty = DependencyProperty.Register("DigitalImage", typeof(BitmapImage), typeof(DigitalDevicePointDialog), new UIPropertyMetadata(null));
        public BitmapImage DigitalImage
        {
            get { return (BitmapImage)GetValue(DigitalImageProperty); }
            set { SetValue(DigitalImageProperty, value); }
        }

        private UiDevicePoint m_DevicePoint;
        private UiServerTcpCommunication m_Communication;
        public DigitalDevicePointDialog(UiServerTcpCommunication communication,UiDevicePoint devicePoint)
        {
            InitializeComponent();
            m_Communication = communication;
            m_DevicePoint = devicePoint;
            // The off image is loaded here because setting PointValue to false below matches the
            // default and raises no change callback.
            string imagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Images\Setting", "off.png");
            if (File.Exists(imagePath)) 
            {
                BitmapImage image = new BitmapImage(new Uri(imagePath));
                DigitalImage = image;
            }

            if (devicePoint != null)
            {
                UiDigitalPoint digitalPoint = devicePoint as UiDigitalPoint;
                if (digitalPoint != null)
                {
                    // Convert.ToBoolean turns the point's Value into the on/off state; for a
                    // numeric Value, any nonzero number means on.
                    PointValue = Convert.ToBoolean(digitalPoint.Value);
                }
            }
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //开关
            int onoff = Convert.ToInt32(!PointValue);
            // !PointValue converted to an int gives 1 to switch on and 0 to switch off, e.g. an
            // off point sends 1.
            DevicePointControlManager.Single.SetDevicePointValue(m_Communication, m_DevicePoint, onoff, (result) =>
            {
                if (result)
                {
                    // Toggled locally only on success, which raises the change callback and
                    // updates the image.
                    PointValue = !PointValue;
                }
                else
                {
                    // Failure, including a rejected permission or a null argument, keeps the
                    // current state and shows the error box.
                    UiMessageBox.ShowDialog("点值控制失败");
                }
            });
        }
    }
}
