/*
 * A WPF user control that holds a map cell and an arbitrary data object, both assigned from
 * outside, and lets a button load a picture file into an image placed beside it. The file-picking
 * handler relies on the button sitting inside a DockPanel whose fourth child is that Image.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace WelneTro.MapCtrl
{
    /// <summary>
    /// 定制标注에서 애니메이션을 도입하는 control 입니다.
    /// </summary>
    public partial class CustomizeAnimationControl : UserControl
    {
        /// <summary>
        /// 초기화 함수입니다.
        /// </summary>
        public CustomizeAnimationControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Backing field for BindingCell. It stays null until a caller assigns the property, and
        /// the setter stores any value without checking it.
        /// </summary>
        private MapCustomizeCell m_BindingCell = null;

        public MapCustomizeCell BindingCell
        {
            get { return m_BindingCell; }
            set { m_BindingCell = value; }
        }

        /// <summary>
        /// 전개되어있는 DataObject
        /// </summary>
        public object m_BindingDataObject = null;

        /// <summary>
        /// 전개되어있는 DataObject
        /// </summary>
        public object BindingDataObject
        {
            get { return m_BindingDataObject; }
            set { m_BindingDataObject = value; }
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            DockPanel dp = (DockPanel)(sender as Button).Parent;
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The dialog's result is ignored. A cancelled dialog leaves FileName empty, and the
            // check below skips loading in that case.
            openFileDialog.ShowDialog();

            DockPanel dp = (DockPanel)(sender as Button).Parent;
            if (dp != null && openFileDialog.FileName != "")
            {
                // Index 3 is the fourth child in the panel's declared order. The cast throws if
                // that child is not an Image.
                Image image = (Image)dp.Children[3];
                image.Source = new BitmapImage(new Uri(openFileDialog.FileName));
            }
        }
    }
}
