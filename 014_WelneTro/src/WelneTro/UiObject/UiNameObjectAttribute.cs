/*
 * Keeps sets of integer flags per class id in the owning wrapper's native record, so they are
 * saved and loaded with the attribute part. Each call reads the owner's NativeData afresh and so
 * follows a rebind of the owner. With no block bound, changes are ignored, tests give false and
 * the copy is null.
 */
namespace WelneTro.UiObject
{
    using System.Collections.Generic;

    /// <summary>
    /// The attribute flags of a name object, kept per class id.
    /// </summary>
    public class UiNameObjectAttribute
    {
        private UiNameObject m_Owner;

        public UiNameObjectAttribute(UiNameObject owner)
        {
            this.m_Owner = owner;
        }

        /// <summary>
        /// A copy of the attributes by class; null when no native object is wrapped.
        /// </summary>
        public Dictionary<UiClassID, HashSet<int>> GetObjectAttribute()
        {
            CNameObjectData data = this.m_Owner.NativeData;
            if (data == null)
            {
                return null;
            }
            // The sets are copied, so callers cannot change the object through the result.
            Dictionary<UiClassID, HashSet<int>> attributes = new Dictionary<UiClassID, HashSet<int>>();
            foreach (KeyValuePair<int, HashSet<int>> pair in data.Attributes)
            {
                attributes[(UiClassID) pair.Key] = new HashSet<int>(pair.Value);
            }
            return attributes;
        }

        public void AddAttribute(UiClassID classId, int attribute)
        {
            CNameObjectData data = this.m_Owner.NativeData;
            if (data == null)
            {
                return;
            }
            HashSet<int> attributes;
            if (!data.Attributes.TryGetValue((int) classId, out attributes))
            {
                // The set for a class is created with its first flag.
                attributes = new HashSet<int>();
                data.Attributes[(int) classId] = attributes;
            }
            attributes.Add(attribute);
        }

        public void RemoveAttribute(UiClassID classId, int attribute)
        {
            CNameObjectData data = this.m_Owner.NativeData;
            HashSet<int> attributes;
            if (data != null && data.Attributes.TryGetValue((int) classId, out attributes))
            {
                attributes.Remove(attribute);
                // An emptied set is dropped, so a class left with no flags does not linger in
                // GetObjectAttribute or in saved data.
                if (attributes.Count == 0)
                {
                    data.Attributes.Remove((int) classId);
                }
            }
        }

        public void ClearAttribute(UiClassID classId)
        {
            CNameObjectData data = this.m_Owner.NativeData;
            if (data != null)
            {
                data.Attributes.Remove((int) classId);
            }
        }

        public bool TestAttribute(UiClassID classId, int attribute)
        {
            CNameObjectData data = this.m_Owner.NativeData;
            HashSet<int> attributes;
            return data != null && data.Attributes.TryGetValue((int) classId, out attributes) && attributes.Contains(attribute);
        }
    }
}
