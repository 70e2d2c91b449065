// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// its editors (ValueEditor with a value check, IPEditor, SmartTextBox, TimePickerExtender) as thin
// subclasses of WPF's TextBox and ComboBox.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VCom.Windows.Common;

namespace VCom.Windows.Controls.Editor
{
    /// <summary>What a ValueEditor accepts.</summary>
    public enum ValueCheckType
    {
        Int,
        UInt,
        Integer_Plus,
        Singed,
        Double,
        Hex,
        /// <summary>A MAC written as "00-11-22-33-44-01".</summary>
        MAC,
        /// <summary>Any text; a ValueEditor's default, but not the zero value (GeneralDevicePoint's unset check type).</summary>
        String,
    }

    /// <summary>A text box that only takes text of its CheckType.</summary>
    public class ValueEditor : TextBox
    {
        public static readonly DependencyProperty CheckTypeProperty = DependencyProperty.Register("CheckType", typeof(ValueCheckType), typeof(ValueEditor), new PropertyMetadata(ValueCheckType.String));
        public static readonly DependencyProperty PrecisionProperty = DependencyProperty.Register("Precision", typeof(int), typeof(ValueEditor), new PropertyMetadata(-1));

        public ValueEditor()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        public ValueCheckType CheckType
        {
            get { return (ValueCheckType)GetValue(CheckTypeProperty); }
            set { SetValue(CheckTypeProperty, value); }
        }

        /// <summary>Digits allowed after the point for Double; -1: any.</summary>
        public int Precision
        {
            get { return (int)GetValue(PrecisionProperty); }
            set { SetValue(PrecisionProperty, value); }
        }

        /// <summary>The text.</summary>
        public string Value
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// The text as a number (hexadecimal for Hex; for MAC the number whose bytes are the MAC's in
        /// order); false when it is not one.
        /// </summary>
        public bool GetMaskValue(out long value)
        {
            if (CheckType == ValueCheckType.MAC)
            {
                return DeviceDataParse.MACStringToInt64(Text, out value);
            }
            if (CheckType == ValueCheckType.Hex)
            {
                return long.TryParse(Text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
            }
            return long.TryParse(Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>Shows a number (hexadecimal for Hex, as a MAC for MAC).</summary>
        public void SetMaskValue(long value)
        {
            if (CheckType == ValueCheckType.MAC)
            {
                Text = DeviceDataParse.BytesToMACString(BitConverter.GetBytes(value));
                return;
            }
            Text = CheckType == ValueCheckType.Hex ? value.ToString("X") : value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Whether the text is of the editor's CheckType.</summary>
        public bool IsValid(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            switch (CheckType)
            {
                case ValueCheckType.Int:
                case ValueCheckType.Singed:
                    return text == "-" || long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _);
                case ValueCheckType.UInt:
                case ValueCheckType.Integer_Plus:
                    return ulong.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out _);
                case ValueCheckType.Hex:
                    return ulong.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out _);
                case ValueCheckType.MAC:
                    return text.Length <= 17 && text.All(c => c == '-' || Uri.IsHexDigit(c));
                case ValueCheckType.Double:
                    if (text == "-" || text == "." || text == "-.")
                    {
                        return true;
                    }
                    if (!double.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out _))
                    {
                        return false;
                    }
                    int point = text.IndexOf('.');
                    return Precision < 0 || point < 0 || text.Length - point - 1 <= Precision;
            }
            return true;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            string text = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, e.Text);
            if (!IsValid(text))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }

        void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            string pasted = e.DataObject.GetData(typeof(string)) as string;
            if (pasted == null || !IsValid(Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, pasted)))
            {
                e.CancelCommand();
            }
        }
    }

    /// <summary>A text box for an IPv4 address.</summary>
    public class IPEditor : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(IPEditor),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) =>
            {
                IPEditor editor = (IPEditor)d;
                if (editor.Text != (string)e.NewValue)
                {
                    editor.Text = (string)e.NewValue;
                }
            }));

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (Value != Text)
            {
                Value = Text;
            }
        }

        /// <summary>Whether the text is a dotted IPv4 address.</summary>
        public bool Verify(string ip)
        {
            IPAddress address;
            return !string.IsNullOrEmpty(ip) && ip.Split('.').Length == 4 && IPAddress.TryParse(ip, out address);
        }
    }
}

namespace VCom.Windows.Controls
{
    public delegate void SelectedItemChangedEventHandler(object item);

    /// <summary>A drop-down of items that tells when the chosen item changes.</summary>
    public class SmartTextBox : ComboBox
    {
        public event SelectedItemChangedEventHandler SelectedItemChanged;

        public void AddItems(IEnumerable items)
        {
            if (items == null)
            {
                return;
            }
            foreach (object item in items)
            {
                Items.Add(item);
            }
        }

        public void ClearItems()
        {
            Items.Clear();
        }

        public void Clear()
        {
            SelectedItem = null;
            Text = "";
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(SelectedItem);
            }
        }
    }
}

namespace VCom.Windows.Controls.DateTimePicker
{
    /// <summary>A text box for a date and time in DateTimeFormat.</summary>
    public class TimePickerExtender : TextBox
    {
        public static readonly DependencyProperty EditingDateTimeProperty = DependencyProperty.Register("EditingDateTime", typeof(DateTime), typeof(TimePickerExtender),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TimePickerExtender)d).ShowDateTime()));
        public static readonly DependencyProperty DateTimeFormatProperty = DependencyProperty.Register("DateTimeFormat", typeof(string), typeof(TimePickerExtender),
            new PropertyMetadata("yyyy-MM-dd HH:mm:ss", (d, e) => ((TimePickerExtender)d).ShowDateTime()));

        public TimePickerExtender()
        {
            ShowDateTime();
        }

        public DateTime EditingDateTime
        {
            get { return (DateTime)GetValue(EditingDateTimeProperty); }
            set { SetValue(EditingDateTimeProperty, value); }
        }

        public string DateTimeFormat
        {
            get { return (string)GetValue(DateTimeFormatProperty); }
            set { SetValue(DateTimeFormatProperty, value); }
        }

        void ShowDateTime()
        {
            Text = EditingDateTime.ToString(DateTimeFormat ?? "G", CultureInfo.CurrentCulture);
        }

        /// <summary>Typed text that parses becomes EditingDateTime; other text is put back.</summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            DateTime value;
            if (DateTime.TryParseExact(Text, DateTimeFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out value) || DateTime.TryParse(Text, out value))
            {
                EditingDateTime = value;
            }
            ShowDateTime();
        }
    }
}
