/*
 * A popup dialog that edits a time line, an interval value, a line thickness and three colors.
 * Each property setter stores its field and also fills the matching text box or color picker, so
 * setting properties before showing the dialog preloads the inputs. Confirming raises Finish(true)
 * after committing the inputs; the other button raises Finish(false) and leaves every field as it
 * was.
 */
using System;
using VCom.Windows;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl {
    public partial class SetMapCurveView : BasePopupDialog {

        /// <summary>
        /// The backing fields hold the last committed values, which the getters return even while
        /// the inputs show unsaved edits.
        /// </summary>
        int m_TimeLine;

        double m_InvertalValue;

        Color m_DoatColor;

        Color m_LineColor;

        double m_LineThinkcess;

        Color m_AxisColor;

        /// <summary>
        /// Both button handlers invoke this directly, so it needs a subscriber before either button
        /// is clicked.
        /// </summary>
        public event Action<bool> Finish;

        public SetMapCurveView() {
            InitializeComponent();
        }
        public int TimeLine {
            set {
                txtTimeLine.Text = value.ToString();
                m_TimeLine = value;

            }
            get {
                return m_TimeLine;
            }
        }

        public double InvertalValue {
            set {
                txtintervalValue.Text = value.ToString();
                m_InvertalValue = value;
            }
            get {
                return m_InvertalValue;
            }
        }

        public Color DoatColor {
            set {
                cv_doat.CurrentColor = new SolidColorBrush(value);
                m_DoatColor = value;
            }
            get {
                return m_DoatColor;
            }
        }

        public Color LineColor {
            set {
                cv_Line.CurrentColor = new SolidColorBrush(value);
                m_LineColor = value;
            }
            get {
                return m_LineColor;
            }
        }

        public double LineThinkcess {
            set {
                m_LineThinkcess = value;
                txtLineThinkcess.Text = value.ToString();
            }
            get { return m_LineThinkcess; }
        }

        public Color AxisColor {
            set {
                cv_Axis.CurrentColor = new SolidColorBrush(value);
                m_AxisColor = value;
            }
            get {
                return m_AxisColor;
            }
        }

        /// <summary>
        /// Parses the time line, interval and thickness in that order; the first failure shows its
        /// message and returns before any field changes. For example, inputs "5", "0.5" and "abc"
        /// show the thickness message and commit nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            int mTimeLine;
            if (!int.TryParse(txtTimeLine.Text,out mTimeLine)) {
                 UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetMapCurveView.SetTimeAxisError", this));
                return;
            }
            double mInvertalValue;
            if (!double.TryParse(txtintervalValue.Text, out mInvertalValue)) {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetMapCurveView.SetSpanError", this));
                return;
            }
            double mLineThinkcess;
            if (!double.TryParse(txtLineThinkcess.Text, out mLineThinkcess)) {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetMapCurveView.SetLucosSizeErro"));
                return;
            }
            m_TimeLine = mTimeLine;
            m_InvertalValue = mInvertalValue;
            m_LineThinkcess = mLineThinkcess;
            // Colors are read from the pickers only here, so picker changes reach the getters only
            // on confirm.
            m_DoatColor = cv_doat.CurrentColor.Color;
            m_LineColor = cv_Line.CurrentColor.Color;
            m_AxisColor = cv_Axis.CurrentColor.Color;
            Finish(true);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e) {
            Finish(false);
        }
    }
}
