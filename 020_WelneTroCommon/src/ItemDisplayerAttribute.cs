/*
 * Holds a map from UiClassID to a set of integer values, filled at construction from the
 * UiNameObjectAttribute's GetObjectAttribute result, or left empty when either is null. Callers
 * read it with GetObjectAttribute and TestAttribute, change it with AddAttribute and SetAttribute,
 * and compare two instances with TestAttributeIsSame. The constructor stores the returned
 * dictionary reference and does not copy it.
 */
namespace WelneTro.Common
{
    using WelneTro.UiObject;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// ItemDisplayer 的属性描述。
    /// </summary>
    public class ItemDisplayerAttribute
    {
        private Dictionary<UiClassID, HashSet<int>> m_attribute;

        public ItemDisplayerAttribute(UiNameObjectAttribute nameObjectAttribute)
        {
            // The empty map is the fallback, so Attribute is non-null after construction whether
            // the argument or its GetObjectAttribute result is null.
            Attribute = new Dictionary<UiClassID, HashSet<int>>();

            if (nameObjectAttribute != null)
            {
                Dictionary<UiClassID, HashSet<int>> attribute = nameObjectAttribute.GetObjectAttribute();
                if (attribute != null)
                {
                    Attribute = attribute;
                }
            }            
        }

        public Dictionary<UiClassID, HashSet<int>> Attribute
        {
            get { return m_attribute; }
            private set { m_attribute = value; }
        }

        /// <summary>
        /// Returns the stored set itself, so changing the result changes this instance; an unknown
        /// class ID gives null rather than an empty set.
        /// </summary>
        public HashSet<int> GetObjectAttribute(UiClassID nAttributeClassID)
        {
            HashSet<int> results = null;
            if (Attribute != null)
            {
                Attribute.TryGetValue(nAttributeClassID, out results);
            }

            return results;
        }

        /// <summary>
        /// True when rhs is this instance, or when both maps hold the same class IDs with equal
        /// value sets; e.g. {A:{1,2}} against {A:{2,1}} is true, while {A:{1}} against {A:{1},B:{}}
        /// is false on the count check. rhs must not be null, since rhs.Attribute is read once the
        /// reference test fails.
        /// </summary>
        public bool TestAttributeIsSame(ItemDisplayerAttribute rhs)
        {
            bool results = false;

            results = rhs == this ? true : false;

            if (!results)
            {
                // Matches only when both maps are null.
                results = rhs.Attribute == null && rhs.Attribute == Attribute ? true : false;
                if (!results)
                {
                    if (rhs.Attribute != null && Attribute != null)
                    {
                        if (Attribute.Count == rhs.Attribute.Count)
                        {
                            results = true;

                            // Equal key counts plus every key of this map being found in rhs means
                            // both hold the same keys, so only one direction is walked.
                            foreach (var iter in Attribute)
                            {
                                HashSet<int> tmpValue;
                                if (rhs.Attribute.TryGetValue(iter.Key, out tmpValue))
                                {
                                    if (iter.Value.Count == tmpValue.Count)
                                    {
                                        // Equal sizes and every rhs value being in this set
                                        // together mean equal sets; the break below leaves only
                                        // this inner loop, and the check after the if/else ends
                                        // the outer one.
                                        foreach (int attribute in tmpValue)
                                        {
                                            if (!iter.Value.Contains(attribute))
                                            {
                                                results = false;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        results = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    results = false;
                                    break;
                                }

                                if (!results)
                                {
                                    break;
                                }
                            }                            
                        }
                    }                    
                }
            }

            return results;
        }

        /// <summary>
        /// Removes one value but leaves the class ID entry in place, even when its set becomes
        /// empty.
        /// </summary>
        private void RemoveAttribute(UiClassID nAttributeClassID, int nAttributeValue)
        {
            HashSet<int> values;
            if (Attribute != null && Attribute.TryGetValue(nAttributeClassID, out values))
            {
                if (values.Contains(nAttributeValue))
                {
                    values.Remove(nAttributeValue);
                }
            }
        }

        /// <summary>
        /// The first value for a class ID creates its set; adding a value already present changes
        /// nothing.
        /// </summary>
        public void AddAttribute(UiClassID nAttributeClassID, int nAttributeValue)
        {
            if (Attribute != null)
            {
                HashSet<int> values;
                if (Attribute.TryGetValue(nAttributeClassID, out values))
                {
                    values.Add(nAttributeValue);
                }
                else
                {
                    values = new HashSet<int>();
                    values.Add(nAttributeValue);
                    Attribute.Add(nAttributeClassID, values);
                }
            }
        }

        /// <summary>
        /// An unknown class ID gives false rather than an error.
        /// </summary>
        public bool TestAttribute(UiClassID nAttributeClassID, int nAttributeValue)
        {
            bool results = false;
            HashSet<int> values;

            if (Attribute != null)
            {
                if (Attribute.TryGetValue(nAttributeClassID, out values))
                {
                    results = values.Contains(nAttributeValue);
                }
            }

            return results;
        }

        /// <summary>
        /// Unlike AddAttribute, this never creates an entry, so enabling a value under a class ID
        /// that has no set yet has no effect.
        /// </summary>
        public void SetAttribute(UiClassID nAttributeClassID, int nAttributeValue, bool bEnable)
        {
            HashSet<int> values;
            if (Attribute != null)
            {
                if (Attribute.TryGetValue(nAttributeClassID, out values))
                {
                    if (bEnable)
                    {
                        if (!values.Contains(nAttributeValue))
                        {
                            values.Add(nAttributeValue);
                        }
                    }
                    else if (values.Contains(nAttributeValue))
                    {
                        values.Remove(nAttributeValue);
                    }
                }
            }
        }
    }
}
