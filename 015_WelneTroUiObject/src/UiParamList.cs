/*
 * Writes and reads parameter arrays and id sets as records with a length in front, using
 * BinaryWriter and BinaryReader; each Write has a matching Read, and the two must be called in the
 * same order. A null array or set is written as count 0, so it reads back empty rather than null.
 */
namespace WelneTro.UiObject
{
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Writes and reads the condition and action parameters that alarm conditions and linkages
    /// keep with their objects.
    /// </summary>
    internal static class UiParamList
    {
        internal static void Write(BinaryWriter writer, UiParamInfo[] items)
        {
            writer.Write(items == null ? 0 : items.Length);
            if (items != null)
            {
                foreach (UiParamInfo item in items)
                {
                    // A null Param or Dec is written as an empty string, so it reads back as ""
                    // and not as null.
                    writer.Write(item.Param ?? string.Empty);
                    writer.Write(item.Dec ?? string.Empty);
                }
            }
        }

        internal static UiParamInfo[] Read(BinaryReader reader)
        {
            // The Int32 count that Write puts first sets the array size, and two strings follow
            // for each item.
            UiParamInfo[] items = new UiParamInfo[reader.ReadInt32()];
            for (int i = 0; i < items.Length; i++)
            {
                items[i].Param = reader.ReadString();
                items[i].Dec = reader.ReadString();
            }
            return items;
        }

        internal static void Write(BinaryWriter writer, ICollection<int> ids)
        {
            writer.Write(ids == null ? 0 : ids.Count);
            if (ids != null)
            {
                foreach (int id in ids)
                {
                    writer.Write(id);
                }
            }
        }

        internal static HashSet<int> ReadIds(BinaryReader reader)
        {
            HashSet<int> ids = new HashSet<int>();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Ids written more than once come back as one entry, because a HashSet keeps each
                // value only once.
                ids.Add(reader.ReadInt32());
            }
            return ids;
        }
    }
}
