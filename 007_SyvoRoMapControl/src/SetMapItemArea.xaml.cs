/*
 * Dialog that edits an area's fill colour, selected fill colour, line colour and fill
 * transparency. It reports the outcome through the Finish event. Callers set the properties first,
 * and the setters push the values into the editors. OK copies the editor values back and raises
 * Finish(true); Cancel raises Finish(false).
 */
using System;
using System.Windows;
using System.Windows.Media;
using VCom.Windows;
using VCom.Windows.Controls.Editor;
using WelneTro.Utility.MultiLanguage;

namespace SyvoRo.MapControl
{
    public partial class SetMapItemArea : VCom.Windows.BasePopupDialog
    {

        public SetMapItemArea()
        {
            this.InitializeComponent();
        }


        public event Action<bool> Finish;

        private System.Windows.Media.SolidColorBrush m_FillBrush;

        public System.Windows.Media.SolidColorBrush FillBrush
        {
            get { return m_FillBrush; }
            set { m_FillBrush = value; colFill.CurrentColor = value; }
        }

        private System.Windows.Media.SolidColorBrush m_SelectFillBrush;

        public System.Windows.Media.SolidColorBrush SelectFillBrush
        {
            get { return m_SelectFillBrush; }
            set { m_SelectFillBrush = value; colSeleteFill.CurrentColor = value; }
        }

        private byte m_FillTransparent;

        public byte FillTransparent
        {
            get { return m_FillTransparent; }
            // Also writes the text box, so assigning the property before showing the dialog
            // pre-fills the field.
            set {txtFillTransparent.Text = value.ToString(); m_FillTransparent = value;}
        }

        private System.Windows.Media.SolidColorBrush m_LineBrush;

        public System.Windows.Media.SolidColorBrush LineBrush
        {
            get { return m_LineBrush; }
            set { m_LineBrush = value; colSeleteLine.CurrentColor = value; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            byte tempvalue;
            // The range is set by byte.TryParse, which rejects text such as "256", "-1" or "abc".
            // The error message is then shown and every property stays unchanged.
            if (!byte.TryParse(txtFillTransparent.Text, out tempvalue) || FillTransparent < 0 || FillTransparent > 255)
            {
                UiMessageBox.ShowDialog(MultiLanguageHelper.GetMultiLanguage("SetMapItemArea.TransparentError", this), null);
                return;
            }
            // With no Finish handler attached, OK stores nothing and raises nothing.
            if (Finish != null)
            {
                FillBrush = colFill.CurrentColor;
                FillTransparent = tempvalue;
                SelectFillBrush = colSeleteFill.CurrentColor;
                LineBrush = colSeleteLine.CurrentColor;
                Finish(true);
            }
        }

        private void btnCannel_Click(object sender, RoutedEventArgs e)
        {
            if (Finish != null)
            {
                Finish(false);
            }
        }
    }
}
