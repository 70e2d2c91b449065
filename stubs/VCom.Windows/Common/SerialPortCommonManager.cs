// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// SerialPortCommonManager, the serial-port choices (baud rates and their device codes, data bits, parity, stop bits).
using System.Collections.Generic;
using System.Linq;

namespace VCom.Windows.Common
{
    public class SerialPortCommonManager
    {
        static readonly SerialPortCommonManager s_Single = new SerialPortCommonManager();

        public static SerialPortCommonManager Single
        {
            get { return s_Single; }
        }

        /// <summary>The baud rates a device takes, in the order of their codes (code = position).</summary>
        static readonly int[] s_Baudrates = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

        /// <summary>Baud rate -> its text.</summary>
        public List<KeyValuePair<int, string>> GetBaudrateList()
        {
            return s_Baudrates.Select(b => new KeyValuePair<int, string>(b, b.ToString())).ToList();
        }

        /// <summary>Only the given baud rates, in the usual order.</summary>
        public List<KeyValuePair<int, string>> GetBaudrateList(List<int> baudrates)
        {
            return GetBaudrateList().Where(kv => baudrates == null || baudrates.Contains(kv.Key)).ToList();
        }

        /// <summary>A device's baud-rate code -> the baud rate as text.</summary>
        public List<KeyValuePair<int, string>> GetBaudrateCodeList()
        {
            return s_Baudrates.Select((b, i) => new KeyValuePair<int, string>(i, b.ToString())).ToList();
        }

        public List<KeyValuePair<int, string>> GetDatabitList()
        {
            return new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(7, "7"), new KeyValuePair<int, string>(8, "8") };
        }

        /// <summary>0 none, 1 odd, 2 even (System.IO.Ports.Parity's values).</summary>
        public List<KeyValuePair<int, string>> GetParityList()
        {
            return new List<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(0, "None"),
                new KeyValuePair<int, string>(1, "Odd"),
                new KeyValuePair<int, string>(2, "Even"),
            };
        }

        public List<KeyValuePair<int, string>> GetStopbitList()
        {
            return new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(1, "1"), new KeyValuePair<int, string>(2, "2") };
        }
    }
}
