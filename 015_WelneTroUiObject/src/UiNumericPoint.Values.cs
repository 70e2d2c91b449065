namespace WelneTro.UiObject
{
    using System.Collections.Generic;

    public partial class UiNumericPoint
    {
        /// <summary>
        /// The named values of an enumerated point; null when it has none.
        /// </summary>
        public unsafe Dictionary<int, string> Values
        {
            get
            {
                return CNumericPoint.GetValues(this.m_pNumericPoint);
            }
            set
            {
                CNumericPoint.SetValues(this.m_pNumericPoint, value);
            }
        }
    }
}
