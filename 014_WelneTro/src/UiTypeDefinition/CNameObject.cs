// The native layer of the name objects (the C++ side that the decompiled C++/CLI wrappers call),
// written in C#: every native object is one zeroed memory block, aligned on its size so that a
// pointer to any of its members leads back to the object. Fixed fields sit at the offsets the
// wrappers read; names, extension data, attributes, properties, areas, images and the text of
// CString members live in a managed record that the block holds by a handle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using WelneTro.UiObject;

namespace ATL
{
    /// <summary>
    /// A native string member: a pointer to a zero-terminated UTF-16 buffer owned by the object.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CString
    {
        public char* m_pszData;

        public static string Get(CString* pString)
        {
            return new string(pString->m_pszData);
        }

        /// <summary>
        /// Replaces the text of a CString member inside a block made by CNameObject.Create. The
        /// member's address must lie within that block, because the owning object is found by
        /// rounding the address down.
        /// </summary>
        public static void Set(CString* pString, string value)
        {
            CNameObject* pObject = CNameObject.FromMember(pString);
            // This is the member's byte offset in the block, e.g. 0x40 for a member 0x40 bytes in.
            // It is recorded in StringSlots so that Save can clear and write the member and
            // FreeStrings can free it.
            int offset = (int)((byte*)pString - (byte*)pObject);
            // The old buffer is freed before the pointer changes, so repeated sets do not pile up
            // earlier buffers.
            NativeMemory.Free(pString->m_pszData);
            pString->m_pszData = null;
            // The offset is recorded even for an empty value, and the set keeps each offset once.
            CNameObject.Data(pObject).StringSlots.Add(offset);
            if (!string.IsNullOrEmpty(value))
            {
                // Length + 1 zeroed chars leave the last one as the terminator; for example "abc"
                // gets four chars with a zero at index 3. An empty or null value leaves the
                // pointer null.
                char* buffer = (char*)NativeMemory.AllocZeroed((nuint)(value.Length + 1), sizeof(char));
                value.AsSpan().CopyTo(new Span<char>(buffer, value.Length));
                pString->m_pszData = buffer;
            }
        }
    }
}

/// <summary>
/// The class id is at offset 0, the same place CNameObject keeps it, so both views read the same id
/// from a block.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 8)]
public struct CObject
{
    [FieldOffset(0)] public int m_nClassId;
}

/// <summary>
/// The managed part of a native name object.
/// </summary>
public class CNameObjectData
{
    public string FullName = string.Empty;
    public string Description = string.Empty;
    public Dictionary<string, object> ExtData = new Dictionary<string, object>();
    public Dictionary<int, HashSet<int>> Attributes = new Dictionary<int, HashSet<int>>();
    /// <summary>
    /// Property values are kept per class id and then per property key. They go through WriteValue,
    /// so only the types it tags keep their type after a load.
    /// </summary>
    public Dictionary<int, Dictionary<int, object>> Properties = new Dictionary<int, Dictionary<int, object>>();
    public HashSet<int> AreaIDs = new HashSet<int>();
    /// <summary>
    /// Keyed by image index, so Save writes the images in index order.
    /// </summary>
    public SortedDictionary<int, UiNameObject.ImageInfo> Images = new SortedDictionary<int, UiNameObject.ImageInfo>();
    /// <summary>
    /// Named byte records written by wrappers; they are saved and loaded only with the base part.
    /// </summary>
    public Dictionary<string, byte[]> Blobs = new Dictionary<string, byte[]>();
    /// <summary>
    /// Byte offsets of the CString members in the block. Being sorted, Save writes them in
    /// ascending order.
    /// </summary>
    public SortedSet<int> StringSlots = new SortedSet<int>();
}

/// <summary>
/// The declared size covers only the fixed fields, but each block is BlockSize bytes. Save and Load
/// copy the whole block, so bytes written past the declared fields are kept too.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 0x40)]
public unsafe struct CNameObject
{
    /// <summary>Size and alignment of every native object block.</summary>
    public const int BlockSize = 0x400;

    [FieldOffset(0x00)] public int m_nClassId;
    [FieldOffset(0x04)] public uint m_nId;
    [FieldOffset(0x08)] public uint m_nServerNO;
    [FieldOffset(0x0c)] public uint m_nAttribute;
    [FieldOffset(0x10)] public uint m_nPrivateData;
    [FieldOffset(0x14)] public uint m_nSaveMode;
    /// <summary>
    /// Holds the DateTime binary form used by UiNameObject.ModifyTime. It lies inside the saved
    /// header.
    /// </summary>
    [FieldOffset(0x18)] public long m_tModifyTime;
    // Not saved: the handle of the managed part and the count of wrappers.
    [FieldOffset(0x20)] public IntPtr m_hData;
    /// <summary>
    /// Starts at zero in a new block, and each AddRef adds one.
    /// </summary>
    [FieldOffset(0x28)] public int m_nRefCount;

    /// <summary>
    /// Bytes 0x20 to 0x30 (handle and count) are zeroed in every saved block and again on load,
    /// since a GCHandle and a hold count are only meaningful in the running process.
    /// </summary>
    private const int SavedHeaderEnd = 0x20;
    private const int NotSavedEnd = 0x30;

    public static CNameObject* Create(int nClassId)
    {
        // An alignment equal to the size is what lets FromMember find the block from any member
        // address. The memory comes back unzeroed, hence the Clear.
        CNameObject* pObject = (CNameObject*)NativeMemory.AlignedAlloc(BlockSize, BlockSize);
        new Span<byte>(pObject, BlockSize).Clear();
        pObject->m_nClassId = nClassId;
        // A new object has no id until the server saves it (-1).
        pObject->m_nId = uint.MaxValue;
        pObject->m_nSaveMode = (uint)UiObjectSaveMode.ObjectSaveDataMaskAll;
        // The managed record stays reachable through this handle until Release frees it.
        pObject->m_hData = GCHandle.ToIntPtr(GCHandle.Alloc(new CNameObjectData()));
        return pObject;
    }

    public static CNameObject* FromMember(void* pMember)
    {
        // Clears the low ten bits; for example a member at 0x...C30 in a block at 0x...C00 gives
        // 0x...C00.
        return (CNameObject*)((long)pMember & ~(long)(BlockSize - 1));
    }

    public static CNameObjectData Data(CNameObject* pObject)
    {
        return (CNameObjectData)GCHandle.FromIntPtr(pObject->m_hData).Target;
    }

    public static void AddRef(CNameObject* pObject)
    {
        Interlocked.Increment(ref pObject->m_nRefCount);
    }

    /// <summary>
    /// Drops one wrapper's hold; the last one deletes the object and its strings.
    /// </summary>
    public static void Release(CNameObject* pObject)
    {
        // Returns while other holds remain; a count that reaches zero or below deletes the object.
        // A block that was never AddRef'd is therefore deleted by its first Release.
        if (Interlocked.Decrement(ref pObject->m_nRefCount) > 0)
        {
            return;
        }
        // Strings are freed before the handle, because FreeStrings reads the slot list through
        // that handle.
        FreeStrings(pObject);
        GCHandle.FromIntPtr(pObject->m_hData).Free();
        NativeMemory.AlignedFree(pObject);
    }

    private static void FreeStrings(CNameObject* pObject)
    {
        foreach (int offset in Data(pObject).StringSlots)
        {
            ATL.CString* pString = (ATL.CString*)((byte*)pObject + offset);
            NativeMemory.Free(pString->m_pszData);
            pString->m_pszData = null;
        }
    }

    /// <summary>
    /// Layout is five ints (total length, class id, mask, id, server number), then each part the
    /// mask selects in a fixed order: base, ext data, attributes, areas, images, properties. Load
    /// reads the parts back in the same order.
    /// </summary>
    public static byte[] Save(CNameObject* pObject, uint nMask)
    {
        CNameObjectData data = Data(pObject);
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        // A placeholder for the total length, which is filled in at the end.
        writer.Write(0);
        writer.Write(pObject->m_nClassId);
        writer.Write(nMask);
        writer.Write(pObject->m_nId);
        writer.Write(pObject->m_nServerNO);
        if ((nMask & (uint)UiObjectSaveMode.ObjectSaveDataMaskBase) != 0)
        {
            // The clears below work on this copy, so the live object is not altered.
            byte[] block = new Span<byte>(pObject, BlockSize).ToArray();
            Array.Clear(block, SavedHeaderEnd, NotSavedEnd - SavedHeaderEnd);
            foreach (int offset in data.StringSlots)
            {
                // String pointers are process addresses. They are zeroed here, and their text is
                // written separately below.
                Array.Clear(block, offset, sizeof(long));
            }
            // Trailing zero bytes are dropped, and Load restores them by starting from a zeroed
            // block; for example, if the last nonzero byte is at 0x1F, 0x20 bytes are written.
            int length = block.Length;
            while (length > 0 && block[length - 1] == 0)
            {
                length--;
            }
            writer.Write(length);
            writer.Write(block, 0, length);
            writer.Write(data.FullName);
            writer.Write(data.Description);
            writer.Write(data.StringSlots.Count);
            foreach (int offset in data.StringSlots)
            {
                writer.Write(offset);
                writer.Write(ATL.CString.Get((ATL.CString*)((byte*)pObject + offset)));
            }
            writer.Write(data.Blobs.Count);
            foreach (KeyValuePair<string, byte[]> pair in data.Blobs)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value.Length);
                writer.Write(pair.Value);
            }
        }
        if ((nMask & (uint)UiObjectSaveMode.ObjectSaveDataMaskExtData) != 0)
        {
            writer.Write(data.ExtData.Count);
            foreach (KeyValuePair<string, object> pair in data.ExtData)
            {
                writer.Write(pair.Key);
                WriteValue(writer, pair.Value);
            }
        }
        if ((nMask & (uint)UiObjectSaveMode.ObjectSaveDataMaskAttribute) != 0)
        {
            writer.Write(data.Attributes.Count);
            foreach (KeyValuePair<int, HashSet<int>> pair in data.Attributes)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value.Count);
                foreach (int attribute in pair.Value)
                {
                    writer.Write(attribute);
                }
            }
        }
        if ((nMask & (uint)UiObjectSaveMode.ObjectSaveDataMaskResData) != 0)
        {
            writer.Write(data.AreaIDs.Count);
            foreach (int areaId in data.AreaIDs)
            {
                writer.Write(areaId);
            }
        }
        if ((nMask & (uint)UiObjectSaveMode.ObjectSaveDataMask_Image) != 0)
        {
            writer.Write(data.Images.Count);
            foreach (UiNameObject.ImageInfo info in data.Images.Values)
            {
                writer.Write(info.Index);
                writer.Write(info.LastTime.ToBinary());
                writer.Write(info.Bitmap == null ? 0 : info.Bitmap.Length);
                if (info.Bitmap != null)
                {
                    writer.Write(info.Bitmap);
                }
            }
        }
        if ((nMask & (uint)UiObjectSaveMode.ObjectSaveDataMask_Property) != 0)
        {
            writer.Write(data.Properties.Count);
            foreach (KeyValuePair<int, Dictionary<int, object>> pair in data.Properties)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value.Count);
                foreach (KeyValuePair<int, object> property in pair.Value)
                {
                    writer.Write(property.Key);
                    WriteValue(writer, property.Value);
                }
            }
        }
        writer.Flush();
        byte[] bytes = stream.ToArray();
        // Writes the total length into the first four bytes; for example an empty mask gives a
        // 20-byte result that starts with 20.
        BitConverter.TryWriteBytes(new Span<byte>(bytes, 0, 4), bytes.Length);
        return bytes;
    }

    /// <summary>
    /// Builds an object from saved bytes; null when they are not a whole saved object. Parts
    /// outside nLoadMask are skipped.
    /// </summary>
    public static CNameObject* Load(byte* pData, int nLength, uint nLoadMask)
    {
        // Requires at least the 20-byte header, and the stored total length must lie between 20
        // and nLength; for example a stored length of 120 with nLength 100 is refused.
        if (pData == null || nLength < 20 || *(int*)pData > nLength || *(int*)pData < 20)
        {
            return null;
        }
        // The reader is limited to the stored length. Bytes after it are ignored, and a part that
        // runs past it ends in EndOfStreamException.
        BinaryReader reader = new BinaryReader(new UnmanagedMemoryStream(pData, *(int*)pData));
        reader.ReadInt32();
        CNameObject* pObject = Create(reader.ReadInt32());
        try
        {
            uint nMask = reader.ReadUInt32();
            uint nId = reader.ReadUInt32();
            uint nServerNO = reader.ReadUInt32();
            CNameObjectData data = Data(pObject);
            // The base part is read whenever it was saved, even if nLoadMask leaves it out, so
            // that the stream reaches the parts after it.
            if ((nMask & (uint)UiObjectSaveMode.ObjectSaveDataMaskBase) != 0)
            {
                byte[] block = reader.ReadBytes(reader.ReadInt32());
                string fullName = reader.ReadString();
                string description = reader.ReadString();
                int count = reader.ReadInt32();
                Dictionary<int, string> strings = new Dictionary<int, string>();
                for (int i = 0; i < count; i++)
                {
                    strings[reader.ReadInt32()] = reader.ReadString();
                }
                count = reader.ReadInt32();
                Dictionary<string, byte[]> blobs = new Dictionary<string, byte[]>();
                for (int i = 0; i < count; i++)
                {
                    string key = reader.ReadString();
                    blobs[key] = reader.ReadBytes(reader.ReadInt32());
                }
                if ((nLoadMask & (uint)UiObjectSaveMode.ObjectSaveDataMaskBase) != 0)
                {
                    // Copying the saved block over the live one writes zeros over the handle and
                    // the count. The handle is therefore kept here and put back after the copy.
                    IntPtr hData = pObject->m_hData;
                    // A saved block shorter than BlockSize leaves the rest as Create zeroed it; a
                    // longer one is cut at BlockSize.
                    block.AsSpan(0, Math.Min(block.Length, BlockSize)).CopyTo(new Span<byte>(pObject, BlockSize));
                    new Span<byte>((byte*)pObject + SavedHeaderEnd, NotSavedEnd - SavedHeaderEnd).Clear();
                    pObject->m_hData = hData;
                    data.FullName = fullName;
                    data.Description = description;
                    foreach (KeyValuePair<int, string> pair in strings)
                    {
                        // Each saved text goes back into its slot through Set, which records the
                        // offset again. The pointer in that slot was zeroed when the block was
                        // saved.
                        ATL.CString.Set((ATL.CString*)((byte*)pObject + pair.Key), pair.Value);
                    }
                    data.Blobs = blobs;
                }
            }
            if ((nMask & (uint)UiObjectSaveMode.ObjectSaveDataMaskExtData) != 0)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string key = reader.ReadString();
                    // If a key repeats, the last value wins.
                    data.ExtData[key] = ReadValue(reader);
                }
            }
            if ((nMask & (uint)UiObjectSaveMode.ObjectSaveDataMaskAttribute) != 0)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    int classId = reader.ReadInt32();
                    HashSet<int> attributes = new HashSet<int>();
                    int n = reader.ReadInt32();
                    for (int j = 0; j < n; j++)
                    {
                        attributes.Add(reader.ReadInt32());
                    }
                    data.Attributes[classId] = attributes;
                }
            }
            if ((nMask & (uint)UiObjectSaveMode.ObjectSaveDataMaskResData) != 0)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    data.AreaIDs.Add(reader.ReadInt32());
                }
            }
            if ((nMask & (uint)UiObjectSaveMode.ObjectSaveDataMask_Image) != 0)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    UiNameObject.ImageInfo info = new UiNameObject.ImageInfo();
                    info.Index = reader.ReadInt32();
                    info.LastTime = DateTime.FromBinary(reader.ReadInt64());
                    // A saved length of 0, which is how Save writes a null bitmap, loads as an
                    // empty array rather than null.
                    info.Bitmap = reader.ReadBytes(reader.ReadInt32());
                    data.Images[info.Index] = info;
                }
            }
            if ((nMask & (uint)UiObjectSaveMode.ObjectSaveDataMask_Property) != 0)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    int classId = reader.ReadInt32();
                    Dictionary<int, object> properties = new Dictionary<int, object>();
                    int n = reader.ReadInt32();
                    for (int j = 0; j < n; j++)
                    {
                        int key = reader.ReadInt32();
                        properties[key] = ReadValue(reader);
                    }
                    data.Properties[classId] = properties;
                }
            }
            // These are set after the block copy, so the header's values win over the copies
            // inside the block.
            pObject->m_nId = nId;
            pObject->m_nServerNO = nServerNO;
            // Only parts that were both saved and requested are marked as present.
            pObject->m_nSaveMode = nMask & nLoadMask;
            return pObject;
        }
        catch (EndOfStreamException)
        {
            // On truncated data the new object is deleted. Release deletes it because its count is
            // still zero.
            Release(pObject);
            return null;
        }
    }

    /// <summary>
    /// The tags are 1 int, 2 long, 3 string, 4 double, 5 byte array, 6 bool and 7 uint. Any other
    /// value, null included, is written under tag 3 as its string, so it loads back as a string
    /// (null as an empty string).
    /// </summary>
    private static void WriteValue(BinaryWriter writer, object value)
    {
        switch (value)
        {
            case int n: writer.Write((byte)1); writer.Write(n); break;
            case long l: writer.Write((byte)2); writer.Write(l); break;
            case double d: writer.Write((byte)4); writer.Write(d); break;
            case byte[] b: writer.Write((byte)5); writer.Write(b.Length); writer.Write(b); break;
            case bool f: writer.Write((byte)6); writer.Write(f); break;
            case uint u: writer.Write((byte)7); writer.Write(u); break;
            default: writer.Write((byte)3); writer.Write(Convert.ToString(value) ?? string.Empty); break;
        }
    }

    private static object ReadValue(BinaryReader reader)
    {
        // Tag 3 and any unknown tag are read as a string.
        switch (reader.ReadByte())
        {
            case 1: return reader.ReadInt32();
            case 2: return reader.ReadInt64();
            case 4: return reader.ReadDouble();
            case 5: return reader.ReadBytes(reader.ReadInt32());
            case 6: return reader.ReadBoolean();
            case 7: return reader.ReadUInt32();
            default: return reader.ReadString();
        }
    }
}

/// <summary>
/// The native holder a wrapper keeps of the object it created itself.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct CLINameObject
{
    public CNameObject* m_pObject;
}

/// <summary>
/// An operator's identity record; its type is the id type.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 16)]
public struct CSocialSecurity
{
    [FieldOffset(0)] public int m_nType;
}
