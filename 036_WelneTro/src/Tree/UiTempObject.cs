using System;
using WelneTro.WindowsAPI;
using WelneTro.UiObject;

namespace WelneTro.Tree
{
    public class UiTempObject : UiNameObject
    {
        /// <summary>
        /// Creates a native UiProductCheckFile object while the base class is given a zero handle.
        /// </summary>
        public UiTempObject():base(IntPtr.Zero)
        {
            UiNameObject.CreateObject(UiClassID.UiProductCheckFile);
        }

        public void SetClassId( UiClassID classId )
        {
        }
    }
}
