namespace WelneTro.UiObject
{
    using System.Collections.Generic;

    /// <summary>
    /// The property values of a name object (such as DeviceProperty counters), kept per class id.
    /// </summary>
    public class UiNameObjectProperty
    {
        private UiNameObject m_Owner;

        public UiNameObjectProperty(UiNameObject owner)
        {
            this.m_Owner = owner;
        }

        /// <summary>
        /// A copy of the properties by class; null when no native object is wrapped.
        /// </summary>
        public Dictionary<UiClassID, Dictionary<int, object>> GetObjectProperty()
        {
            CNameObjectData data = this.m_Owner.NativeData;
            if (data == null)
            {
                return null;
            }
            Dictionary<UiClassID, Dictionary<int, object>> properties = new Dictionary<UiClassID, Dictionary<int, object>>();
            foreach (KeyValuePair<int, Dictionary<int, object>> pair in data.Properties)
            {
                properties[(UiClassID) pair.Key] = new Dictionary<int, object>(pair.Value);
            }
            return properties;
        }
    }
}
