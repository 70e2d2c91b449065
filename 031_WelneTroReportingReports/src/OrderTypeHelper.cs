/*
 * Applies the order-type (sort) settings of an owning report window to the ReportingControl inside
 * a report window. If the owner is already a BaseReportWindow, the settings are applied at once;
 * otherwise this waits for the window's Loaded event, which unsubscribes itself and then applies
 * them. The settings come from the first OrderTypeControl in the owner's visual tree, falling back
 * to the owner's CurrentOrderTypeList. Each key/flag pair is then passed to SetReportSort in list
 * order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using VCom.Windows;
using VCom.Windows.Controls;

namespace WelneTro.Reporting.Reports
{
    /// <summary>
    /// 오더순서 정보 처리 전용 Helper class
    /// 출력화면 툴바에 오더순서를 표시해주고 인쇄시 후처리 과정을 담당함
    /// </summary>
    public class OrderTypeHelper
    {
        /// <summary>
        /// 리포트 Window에 오더순서 내용을 설정해줌
        /// </summary>
        /// <param name="reportWindow">Window용 리포트 표시 창</param>
        public static void SetReportOrder(Window reportWindow)
        {
            // Owner may not be set until the window loads, so the work is deferred to Loaded in
            // that case.
            if (reportWindow.Owner as BaseReportWindow != null)
                OrderTypeHelper.SetReportOrderList(reportWindow);
            else
                reportWindow.Loaded += new RoutedEventHandler(reportWindow_Loaded);
            return;
        }

        private static void reportWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Window win = sender as Window;
            if (win != null)
            {
                // A new delegate for the same static method compares equal, so this removes the
                // handler and the settings are applied only once per window.
                win.Loaded -= new RoutedEventHandler(reportWindow_Loaded);
                OrderTypeHelper.SetReportOrderList(win);
            }
        }

        private static void reportWindow_ContentRendered(object sender, EventArgs e)
        {
        }

        private static void SetReportOrderList(Window reportWindow)
        {
            // Checked again for the Loaded path; if the owner is still not a BaseReportWindow,
            // nothing happens.
            if (reportWindow.Owner as BaseReportWindow != null)
            {
                BaseReportWindow reportWin = reportWindow.Owner as BaseReportWindow;
                OrderTypeControl orderType = OrderTypeHelper.FindVisualChild<OrderTypeControl>(reportWin);
                // An OrderTypeControl found on screen takes precedence over the owner's stored
                // list; with neither, no sort is set.
                List<KeyValuePair<string, bool>> typeList = null;
                if (orderType != null)
                    typeList = orderType.ListOrderTypes;
                else if (reportWin.CurrentOrderTypeList != null)
                    typeList = reportWin.CurrentOrderTypeList;
                if (typeList != null)
                {
                    ReportingControl reportControl = null;
                    // The ref result stays null when no ReportingControl exists, which skips the
                    // loop.
                    OrderTypeHelper.GetChildReportControl(reportWindow, ref reportControl);
                    if (reportControl != null)
                        foreach (KeyValuePair<string, bool> type in typeList)
                            reportControl.SetReportSort(type.Key, type.Value);
                }
            }
        }

        /// <summary>
        /// 주어진 Window 에서 특정 Type의 자식 객체를 찾아서 반환
        /// </summary>
        /// <typeparam name="childItem">찾고자하는 Control Type</typeparam>
        /// <param name="obj">부모 객체</param>
        /// <returns>찾아낸 객체</returns>
        static childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            // Searches depth-first, returning the first match before descending further, or null
            // when the tree holds none.
            for (Int32 i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                childItem childOfChild = OrderTypeHelper.FindVisualChild<childItem>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }

        /// <summary>
        /// Window에 있는 ReportingControl을 찾아내는 처리
        /// </summary>
        /// <param name="myVisual">찾을 대상 Visual 객체</param>
        /// <param name="reportControl">찾아낸 ReportingControl 객체</param>
        private static void GetChildReportControl(Visual myVisual, ref ReportingControl reportControl)
        {
            // Walks the logical tree; children that are not Visual are skipped.
            foreach (System.Object childTemp in LogicalTreeHelper.GetChildren(myVisual))
            {
                // This is an exact type match, so subclasses are searched into instead, and a
                // later match overwrites an earlier one.
                if (childTemp.GetType() == typeof(ReportingControl))
                    reportControl = childTemp as ReportingControl;
                else
                {
                    Visual childVisual = childTemp as Visual;
                    if (childVisual != null)
                        OrderTypeHelper.GetChildReportControl(childVisual, ref reportControl);
                }
            }
        }
    }
}
