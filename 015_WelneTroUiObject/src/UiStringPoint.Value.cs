namespace WelneTro.UiObject
{
    /// <summary>
    /// The half of UiStringPoint that holds its value, a native string at 0x1a0.
    /// </summary>
    public partial class UiStringPoint
    {
        public unsafe string Value
        {
            get
            {
                return ATL.CString.Get(CStringPoint.Value(this.m_pStringPoint));
            }
            set
            {
                ATL.CString.Set(CStringPoint.Value(this.m_pStringPoint), value);
            }
        }
    }
}
