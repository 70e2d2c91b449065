using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace WelneTro.MapCtrl
{
    /// <summary>
    /// Implemented by items that take canvas mouse and key input.
    /// </summary>
    public interface IMouseAction
    {
        event MouseButtonEventHandler OnMouseButtonDown;
        event MouseButtonEventHandler OnMouseButtonUp;
        event MouseEventHandler OnMouseButtonMove;
        /// <summary>
        /// 松开鼠标左键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseUp(object sender, MouseButtonEventArgs e);

        /// <summary>
        /// 按下鼠标左键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseDown(object sender, MouseButtonEventArgs e);
        /// <summary>
        /// 移动鼠标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnMouseMove(object sender, MouseEventArgs e);
        /// <summary>
        /// 键盘事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void KeyDown(object sender, KeyEventArgs e);
        /// <summary>
        /// 操作画布（主要用与进入下一步领操作的）
        /// </summary>
        /// <param name="sender"></param>
        void OperatingCanvas(object sender);

        /// <summary>
        /// 获得实例
        /// </summary>
        /// <returns></returns>
        IMouseAction Clone();

    }
}
