/*
 * Dialog for editing text-to-speech settings. The constructor copies the current rate, pause type,
 * pause time and pause character from the TTSVoiceManager singleton into dependency properties the
 * view can bind to. The language list arrives later through a callback and is moved onto the UI
 * thread. OK validates the language choice and writes all five values to TTSSetting.xml in the
 * config folder, closing only when the save succeeds; Cancel closes without writing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using VCom.Windows;
using VCom.Windows.Controls.Editor;
using WelneTro.TTSVoiceManager;
using WelneTro.Services;
using WelneTro.Utility.MultiLanguage;
using System.Xml.Linq;
using System.IO;


namespace WelneTro.Alarm.AlarmEventsList
{
    /// <summary>
    /// Interaction logic for TTSSettingDialog.xaml
    /// </summary>
    public partial class TTSSettingDialog : BasePopupDialog
    {
        public TTSSettingDialog()
        {
            InitializeComponent();

            // The handler is attached before the two items are added and before PauseTypeIndex is
            // assigned, so any later selection change also switches which pause grid is shown.
            cmbPauseType.SelectionChanged += new SelectionChangedEventHandler(cmbPauseType_SelectionChanged);
            // Item order matters: index 0 is the time-based pause and index 1 the character-based
            // pause, which both the visibility handler and the saved PauseTypeIndex rely on.
            cmbPauseType.Items.Add(MultiLanguageHelper.GetMultiLanguage("TTSSettingDialog.PauseForTime",this));
            cmbPauseType.Items.Add(MultiLanguageHelper.GetMultiLanguage("TTSSettingDialog.PauseForChar", this));
            Header=MultiLanguageHelper.GetMultiLanguage("TTSSettingDialog.Header",this);
            Rate = TTSVoiceManager.TTSVoiceManager.Single.TTSRate;
            PauseTypeIndex=TTSVoiceManager.TTSVoiceManager.Single.PauseTypeIndex;
            PauseTime = TTSVoiceManager.TTSVoiceManager.Single.PauseTime;
            PauseChar = TTSVoiceManager.TTSVoiceManager.Single.PauseChar;

            // The callback can run off the UI thread, so the combo box is only touched through
            // Dispatcher.BeginInvoke. A null or empty list leaves the combo box without items and
            // LanguageSelectedIndex at its default of 0.
            TTSVoiceManager.TTSVoiceManager.Single.GetLanguageList(lst => {
                if (lst != null && lst.Count > 0)
                {
                    this.Dispatcher.BeginInvoke(new Action(() => { 
                        cmbLanguage.ItemsSource = lst;
                        // The index is set after ItemsSource so that it selects within the list
                        // just loaded.
                        LanguageSelectedIndex = TTSVoiceManager.TTSVoiceManager.Single.LanguageIndex;
                    }));
                }
            });
        }

        void cmbPauseType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 shows the time grid; any other index, including -1 when nothing is selected,
            // shows the character grid.
            if(cmbPauseType.SelectedIndex==0)
            {
                gridChar.Visibility = System.Windows.Visibility.Collapsed;
                gridTime.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                gridChar.Visibility = System.Windows.Visibility.Visible;
                gridTime.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public static readonly DependencyProperty LanguageSelectedIndexProperty = DependencyProperty.Register("LanguageSelectedIndex", typeof(int), typeof(TTSSettingDialog), new UIPropertyMetadata(0));
        public int LanguageSelectedIndex
        {
            get
            {
                return (int)GetValue(LanguageSelectedIndexProperty);
            }
            set
            {
                SetValue(LanguageSelectedIndexProperty, value);
            }
        }

        /// <summary>
        /// Rate defaults to 1, while the other integer properties default to 0 and PauseChar to an
        /// empty string, until the constructor overwrites them from the singleton.
        /// </summary>
        public static readonly DependencyProperty RateProperty = DependencyProperty.Register("Rate", typeof(int), typeof(TTSSettingDialog), new UIPropertyMetadata(1));
        public int Rate
        {
            get
            {
                return (int)GetValue(RateProperty);
            }
            set
            {
                SetValue(RateProperty, value);
            }
        }

        public static readonly DependencyProperty PauseTypeIndexProperty = DependencyProperty.Register("PauseTypeIndex", typeof(int), typeof(TTSSettingDialog), new UIPropertyMetadata(0));
        public int PauseTypeIndex
        {
            get
            {
                return (int)GetValue(PauseTypeIndexProperty);
            }
            set
            {
                SetValue(PauseTypeIndexProperty, value);
            }
        }

        public static readonly DependencyProperty PauseTimeProperty = DependencyProperty.Register("PauseTime", typeof(int), typeof(TTSSettingDialog), new UIPropertyMetadata(0));
        public int PauseTime
        {
            get
            {
                return (int)GetValue(PauseTimeProperty);
            }
            set
            {
                SetValue(PauseTimeProperty, value);
            }
        }

        public static readonly DependencyProperty PauseCharProperty = DependencyProperty.Register("PauseChar", typeof(string), typeof(TTSSettingDialog), new UIPropertyMetadata(""));
        public string PauseChar
        {
            get
            {
                return (string)GetValue(PauseCharProperty);
            }
            set
            {
                SetValue(PauseCharProperty, value);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // A negative index means no language is chosen; the dialog stays open and nothing is
            // saved.
            if (LanguageSelectedIndex < 0)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("TTSSettingDialog.PlsSelectLanguage", this));
                return;
            }

            // DialogResult is set only on a successful save, so a failed write leaves the dialog
            // open for another attempt.
            if (SaveTTSSetting())
            {
                DialogResult = DialogResult.OK;
            }
            
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Builds a Config root with one child per setting, each holding the value as text; for
        /// example a rate of 1 becomes a Rate element containing 1. It returns true after writing
        /// and false after showing the error. Only the file is written here; the singleton's
        /// properties are not assigned.
        /// </summary>
        bool SaveTTSSetting()
        {
            XDocument doc = new XDocument();
            XElement root = new XElement("Config");
            doc.Add(root);

            XElement element = new XElement("LanguageIndex");
            element.Value = LanguageSelectedIndex.ToString();
            root.Add(element);

            element = new XElement("Rate");
            element.Value = Rate.ToString();
            root.Add(element);

            element = new XElement("PauseTypeIndex");
            element.Value = PauseTypeIndex.ToString();
            root.Add(element);

            element = new XElement("PauseTime");
            element.Value = PauseTime.ToString();
            root.Add(element);

            element = new XElement("PauseChar");
            element.Value = PauseChar.ToString();
            root.Add(element);

            string path = Path.Combine(UiServices.Path.ConfigPath, "TTSSetting.xml");
            // Failure to delete is ignored on purpose; if the old file cannot be replaced, the
            // following Save reports the error instead.
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch
                { 
                }
                
            }
           

            try
            {
                doc.Save(path);
                return true;
            }
            catch (Exception ex)
            {
                // The localized prefix is joined directly to the exception text, so the user sees
                // the actual cause of the failure.
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("TTSSettingDialog.SaveError", this) + ex.Message);
                return false;
            }
        }
    }
}
