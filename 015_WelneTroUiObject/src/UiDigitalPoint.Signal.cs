namespace WelneTro.UiObject
{
    /// <summary>
    /// The Signal0Type values of a digital output that pulses (SignalType PulseThenResume).
    /// </summary>
    public enum DigitalPointSignalTypeEnum
    {
        PulseContrlFromOpen = 3,
        PulseContrlFromClose = 4,
    }

    /// <summary>
    /// How a digital output signals (SignalType at 0x1a4) and the texts of its two states (native
    /// strings at 0x1a8 and 0x1b8).
    /// </summary>
    public partial class UiDigitalPoint
    {
        public enum SignalTypeDefine : byte
        {
            SignalPersist = 0,
            PulseThenResume = 1,
        }

        public unsafe byte SignalType
        {
            get { return *(((byte*) this.m_pDigitalPoint) + 0x1a4); }
            set { *(((byte*) this.m_pDigitalPoint) + 0x1a4) = value; }
        }

        public unsafe string Signal0Desc
        {
            get { return ATL.CString.Get((ATL.CString*) (((byte*) this.m_pDigitalPoint) + 0x1a8)); }
            set { ATL.CString.Set((ATL.CString*) (((byte*) this.m_pDigitalPoint) + 0x1a8), value); }
        }

        public unsafe string Signal1Desc
        {
            get { return ATL.CString.Get((ATL.CString*) (((byte*) this.m_pDigitalPoint) + 0x1b8)); }
            set { ATL.CString.Set((ATL.CString*) (((byte*) this.m_pDigitalPoint) + 0x1b8), value); }
        }
    }
}
