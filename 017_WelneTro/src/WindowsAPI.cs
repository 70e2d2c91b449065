/*
 * Declares the user32 and gdi32 calls for window checks, device contexts, virtual-screen metrics
 * and bitmap copies. Whatever a caller obtains must be handed back: ReleaseDC for GetDC, DeleteDC
 * for CreateCompatibleDC, and DeleteObject for bitmaps.
 */
using System;
using System.Runtime.InteropServices;

namespace WelneTro.WindowsAPI
{
    /// <summary>
    /// GetSystemMetrics 的索引
    /// </summary>
    public enum SMFlag
    {
        /// <summary>
        /// These indices give the origin and size of the rectangle that bounds all monitors. The
        /// origin can be negative.
        /// </summary>
        SM_XVIRTUALSCREEN = 76,
        SM_YVIRTUALSCREEN = 77,
        SM_CXVIRTUALSCREEN = 78,
        SM_CYVIRTUALSCREEN = 79
    }

    /// <summary>
    /// Sequential layout matches the Win32 RECT, so that GetClientRect can fill it. A client
    /// rectangle always has left and top equal to 0.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// Windows API 函数 (user32/gdi32)
    /// </summary>
    public static class WindowsFunction
    {
        [DllImport("user32.dll")]
        public static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(SMFlag nIndex);

        [DllImport("user32.dll")]
        public static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        /// <summary>
        /// dwRop is the raster-operation code that decides how source pixels are combined with
        /// destination pixels.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hdc);
    }
}
