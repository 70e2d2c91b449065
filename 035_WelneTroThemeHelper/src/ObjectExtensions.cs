namespace WelneTro.Theme.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// Reflection helpers over public instance and static properties.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Sets multiple values to properties of the caller object.
        /// </summary>
        /// <param name="instance">The instance on which to set the values.</param>
        /// <param name="values">The dictionary object containing key-value pairs of properties and values to set.  
        /// If a property key is wrong or otherwise invalid, it is ignored.</param>
        public static void Fill(this object instance, IDictionary<string, object> values)
        {
            // Keys with no matching writable, non-indexed property are skipped. A null dictionary
            // throws.
            foreach (KeyValuePair<string, object> item in values)
            {
                SetPropertyValue(instance, item.Key, item.Value);
            }
        }

        /// <summary>
        /// Gets all of the properties from the caller object. 
        /// </summary>
        /// <param name="instance">The instance from which to extract properties.</param>
        public static IEnumerable<ObjectProperty> GetProperties(this object instance)
        {
            List<ObjectProperty> values = new List<ObjectProperty>();
            
            // Indexers are dropped because GetProperty returns null for them.
            foreach (PropertyInfo propertyInfo in instance.GetType().GetProperties())
            {
                ObjectProperty value = instance.GetProperty(propertyInfo.Name);

                if (value != null)
                    values.Add(value);
            }

            return values;
        }

        /// <summary>
        /// Gets a property from the caller object. If the property doesn't exist, returns null.
        /// </summary>
        /// <param name="instance">The instance from which to retrieve the property.</param>
        /// <param name="propertyName">The string value of the property name.</param>
        public static ObjectProperty GetProperty(this object instance, string propertyName)
        {
            if (instance.HasProperty(propertyName))
                return new ObjectProperty(instance, propertyName);
            else
                return null;
        }

        /// <summary>
        /// Gets a property value from the caller object. If the property doesn't exist, returns null.
        /// </summary>
        /// <param name="instance">The instance from which to retrieve the property.</param>
        /// <param name="propertyName">The string value of the property name.</param>
        public static object GetPropertyValue(this object instance, string propertyName)
        {
            if (instance.HasProperty(propertyName))
                return new ObjectProperty(instance, propertyName).Value;
            else
                return null;
        }

        /// <summary>
        /// Gets a boolean indicating whether or not the caller object contains an set property that is not indexed
        /// and thus does not require a parameter.
        /// </summary>
        /// <param name="instance">The instance from which to see if the property exists.</param>
        /// <param name="propertyName">The string name of the property.</param>
        public static bool HasProperty(this object instance, string propertyName)
        {
            // Matching is case sensitive. A null instance throws, and GetProperty throws
            // AmbiguousMatchException when several public properties share the name.
            PropertyInfo property = instance.GetType().GetProperty(propertyName);
            return property != null && property.GetIndexParameters().Length == 0;
        }

        /// <summary>
        /// searchString must not be null. An empty one matches anything.
        /// </summary>
        public static bool MatchesSearch(this object instance, string searchString, bool onlyStringProperties, bool exactMatch, StringComparison comparisonType)
        {
            //force the return to be true if the search string is empty
            if (searchString.Length == 0)
                return true;

            if (exactMatch)
            {
                if (instance.ToString().Equals(searchString, comparisonType))
                    return true;
            }
            else
            {
                // String.Contains is ordinal and case sensitive, so comparisonType applies only to
                // exact matches.
                if (instance.ToString().Contains(searchString))
                    return true;
            }

            foreach (ObjectProperty property in instance.GetProperties())
            {
                // A property whose getter throws is skipped instead of ending the search.
                if (property.GetterThrowsException)
                    continue;

                // With onlyStringProperties false, every property value is compared through
                // ToString.
                if (property.Type == typeof(string) || !onlyStringProperties)
                {
                    object value = property.Value;

                    // Null property values never match.
                    if (value != null)
                    {
                        if (exactMatch)
                        {
                            if (value.ToString().Equals(searchString, comparisonType))
                                return true;
                        }
                        else
                        {
                            if (value.ToString().Contains(searchString))
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Works on null as well, because an extension call does not dereference instance.
        /// </summary>
        public static string SafeToString(this object instance)
        {
            if (instance != null)
                return instance.ToString();
            else
                return "(null)";
        }

        /// <summary>
        /// Sets a single value to a property of the caller object.
        /// </summary>
        /// <param name="instance">The instance on which to set the value.</param>
        /// <param name="propertyName">The string name of the property.  This is case sensitive.</param>
        /// <param name="value">The value to use.</param>
        public static bool SetPropertyValue(this object instance, string propertyName, object value)
        {
            // Returns false instead of throwing for missing, indexed or read-only properties.
            if (instance.HasProperty(propertyName))
            {
                ObjectProperty property = new ObjectProperty(instance, propertyName);
                if (!property.IsReadOnly)
                {
                    property.Value = value;
                    return true;
                }
            }

            return false;
        }
    }
}
