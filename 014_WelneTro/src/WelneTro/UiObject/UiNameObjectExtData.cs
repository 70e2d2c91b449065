namespace WelneTro.UiObject
{
    /// <summary>
    /// Named extension values of a name object.
    /// </summary>
    public class UiNameObjectExtData
    {
        private UiNameObject m_Owner;

        public UiNameObjectExtData(UiNameObject owner)
        {
            this.m_Owner = owner;
        }

        /// <summary>
        /// False, with value 0, when the object holds no integer under the name.
        /// </summary>
        public bool ExtData_Get(string name, out int value)
        {
            CNameObjectData data = this.m_Owner.NativeData;
            object item;
            if (data != null && name != null && data.ExtData.TryGetValue(name, out item) && item is int)
            {
                value = (int) item;
                return true;
            }
            value = 0;
            return false;
        }

        public bool ExtData_Set(string name, int value)
        {
            CNameObjectData data = this.m_Owner.NativeData;
            if (data == null || name == null)
            {
                return false;
            }
            data.ExtData[name] = value;
            return true;
        }
    }
}
