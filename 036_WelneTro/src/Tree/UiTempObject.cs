using System;
using WelneTro.WindowsAPI;
using WelneTro.UiObject;

namespace WelneTro.Tree
{
    public class UiTempObject : UiNameObject
    {
        /// <summary>
        /// Creates a native UiProductCheckFile object and keeps its handle; the base class starts
        /// with a zero handle.
        /// </summary>
        public UiTempObject():base(IntPtr.Zero)
        {
            using (UiNameObject created = UiNameObject.CreateObject(UiClassID.UiProductCheckFile))
            {
                this.SetObject(created.GetIntPtr());
            }
        }

        public void SetClassId( UiClassID classId )
        {
        }
    }
}
