/*
 * Offers a device point's value as a choice from a fixed list of integer codes paired with texts.
 * SetDevicePointControlParam copies the pairs from a numeric point into ValueItemsSource and
 * selects the point's current value. GetDevicePointValue returns whatever integer is selected when
 * it is called. Both values are dependency properties, so they can be set and read through WPF
 * binding.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WelneTro.UiObject;
using VCom.Windows;

namespace SyvoRo.DevicePointControl
{
    /// <summary>
    /// 设备点参数设置控件
    /// </summary>
    public partial class SelectValueDevicePointControl : BaseDevicePointControl
    {

        /// <summary>
        /// 选择值属性依赖项
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue",
            typeof(int), typeof(SelectValueDevicePointControl), new UIPropertyMetadata(0));
        /// <summary>
        /// 获取或设置选择值
        /// </summary>
        public int SelectedValue
        {
            // Defaults to 0 when nothing has been set.
            get { return (int)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        /// <summary>
        /// 选择值的集合属性依赖项
        /// </summary>
        public static readonly DependencyProperty ValueItemsSourceProperty = DependencyProperty.Register
            ("ValueItemsSource",
             typeof(List<KeyValuePair<int, string>>), typeof(SelectValueDevicePointControl), new UIPropertyMetadata(null));
        /// <summary>
        /// 获或设置取值集合
        /// </summary>
        public List<KeyValuePair<int, string>> ValueItemsSource
        {
            // Null until SetDevicePointControlParam receives a numeric point that has a value
            // list.
            get { return (List<KeyValuePair<int, string>>)GetValue(ValueItemsSourceProperty); }
            set { SetValue(ValueItemsSourceProperty, value); }
        }


        public SelectValueDevicePointControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 获取当前设备点的输入值
        /// </summary>
        public override object GetDevicePointValue()
        {
            // Returned boxed as an int, with no check that it is one of the listed keys.
            return SelectedValue;
        }

        /// <summary>
        /// 设置设备点编辑控件的参数
        /// </summary>
        public override void SetDevicePointControlParam(UiDevicePoint devicePoint)
        {
            if (devicePoint == null)
            {
                return;
            }
            // Points that are not UiNumericPoint, or that have no Values, leave the list and the
            // selection as they were.
            var numericPoint = devicePoint as UiNumericPoint;
            if (numericPoint != null && numericPoint.Values!=null)
            {
               // A new list is built and assigned on each call, so the property never holds the
               // point's own collection.
               var items = new List<KeyValuePair<int, string>>();
               foreach (var summary in numericPoint.Values)
               {
                   items.Add(summary);
               }
               ValueItemsSource = items;
               SelectedValue = numericPoint.Value;
            }
        }
    }
}
