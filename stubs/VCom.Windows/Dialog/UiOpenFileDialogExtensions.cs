// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// UiOpenFileDialog.ShowDialog(closed, isShowPreviewImage, isKeepTempCopy), the file dialog with its
// image preview and its temp copy of the chosen file switched on or off.
using System;
using System.IO;
using System.Windows;
using VCom.Windows.SystemDialogControl;

namespace VCom.Windows
{
    public static class UiOpenFileDialogExtensions
    {
        /// <summary>Shows the dialog modally, then calls <paramref name="closed"/>; without <paramref name="isKeepTempCopy"/> the temp copy is removed after it.</summary>
        public static void ShowDialog(this UiOpenFileDialog dialog, EventHandler<UiWindowStateChangedEventArgs> closed, bool isShowPreviewImage, bool isKeepTempCopy)
        {
            dialog.PreviewImageVisibility = isShowPreviewImage ? Visibility.Visible : Visibility.Collapsed;
            dialog.ShowDialog(closed);
            if (!isKeepTempCopy && !string.IsNullOrEmpty(dialog.TempImagePath) && File.Exists(dialog.TempImagePath))
            {
                File.Delete(dialog.TempImagePath);
            }
        }
    }
}
