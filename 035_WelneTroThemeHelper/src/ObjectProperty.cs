/*
 * Wraps one object and the PropertyInfo found on its runtime type by name. Every member goes
 * through that PropertyInfo each time it is used, so Value always reads or writes the live
 * property by reflection and nothing is cached.
 */
namespace WelneTro.Theme.Helper
{
    using System;
    using System.Reflection;

    /// <summary>
    /// A named, non-indexed public property of an object instance.
    /// </summary>
    public class ObjectProperty
    {
        private readonly PropertyInfo m_propertyInfo;

        public ObjectProperty(object instance, string propertyName)
        {
            Instance = instance;
            // GetProperty finds only public properties. If none has this name it returns null, and
            // every later member then throws. A null instance throws here.
            m_propertyInfo = instance.GetType().GetProperty(propertyName);
        }

        public object Instance { get; private set; }

        public string Name
        {
            get { return m_propertyInfo.Name; }
        }

        public Type Type
        {
            get { return m_propertyInfo.PropertyType; }
        }

        public bool IsReadOnly
        {
            // GetSetMethod() without arguments returns only a public setter, so a property with a
            // private setter also counts as read-only.
            get { return !m_propertyInfo.CanWrite || m_propertyInfo.GetSetMethod() == null; }
        }

        /// <summary>
        /// True when reading the value throws.
        /// </summary>
        public bool GetterThrowsException
        {
            // Runs the getter and discards the value, so any side effect of the getter happens.
            // Every exception is caught and turned into true.
            get
            {
                try
                {
                    m_propertyInfo.GetValue(Instance, null);
                    return false;
                }
                catch
                {
                    return true;
                }
            }
        }

        public object Value
        {
            // Reflection wraps an exception thrown by the getter or setter in
            // TargetInvocationException.
            get { return m_propertyInfo.GetValue(Instance, null); }
            set { m_propertyInfo.SetValue(Instance, value, null); }
        }
    }
}
