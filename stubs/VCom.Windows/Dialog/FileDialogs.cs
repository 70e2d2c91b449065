// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// UiOpenFileDialog and UiSaveFileDialog, its file dialogs, over the system's file dialogs.
using System;
using System.IO;
using System.Windows;

namespace VCom.Windows.SystemDialogControl
{
    public class UiOpenFileDialog
    {
        public UiOpenFileDialog()
        {
            Filter = "";
            FileName = "";
            PreviewImageVisibility = Visibility.Collapsed;
        }

        public string Filter { get; set; }
        /// <summary>The folder the dialog opens in.</summary>
        public string InitDirectory { get; set; }
        public string FileName { get; set; }
        /// <summary>The chosen file's name without its folder.</summary>
        public string ShortFileName
        {
            get { return Path.GetFileName(FileName ?? ""); }
        }
        /// <summary>A copy of the chosen file in the temp folder, so the original is not held open.</summary>
        public string TempImagePath { get; private set; }
        public Visibility PreviewImageVisibility { get; set; }
        public double PreviewImageAreaWidth { get; set; }
        public DialogResult DialogResult { get; set; }

        /// <summary>Shows the dialog modally, then calls <paramref name="closed"/>.</summary>
        public void ShowDialog(EventHandler<UiWindowStateChangedEventArgs> closed)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { Filter = Filter ?? "", CheckFileExists = true };
            if (!string.IsNullOrEmpty(InitDirectory) && Directory.Exists(InitDirectory))
            {
                dialog.InitialDirectory = InitDirectory;
            }
            Window owner = Application.Current != null ? Application.Current.MainWindow : null;
            bool? ok = owner != null && owner.IsLoaded ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            DialogResult = ok == true ? DialogResult.OK : DialogResult.Cancel;
            if (ok == true)
            {
                FileName = dialog.FileName;
                TempImagePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(FileName));
                File.Copy(FileName, TempImagePath, true);
            }
            if (closed != null)
            {
                closed(this, new UiWindowStateChangedEventArgs(UiWindowState.Closed, DialogResult));
            }
        }
    }

    public class UiSaveFileDialog
    {
        public UiSaveFileDialog()
        {
            Filter = "";
            FileName = "";
        }

        public string Filter { get; set; }
        public string FileName { get; set; }
        public DialogResult DialogResult { get; set; }

        /// <summary>Shows the dialog modally, then calls <paramref name="closed"/>.</summary>
        public void ShowDialog(EventHandler<UiWindowStateChangedEventArgs> closed)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog { Filter = Filter ?? "", FileName = FileName ?? "" };
            Window owner = Application.Current != null ? Application.Current.MainWindow : null;
            bool? ok = owner != null && owner.IsLoaded ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            DialogResult = ok == true ? DialogResult.OK : DialogResult.Cancel;
            if (ok == true)
            {
                FileName = dialog.FileName;
            }
            if (closed != null)
            {
                closed(this, new UiWindowStateChangedEventArgs(UiWindowState.Closed, DialogResult));
            }
        }
    }
}
