// The native device, point, alarm-class and linkage objects (the C++ side of 015's wrappers),
// written in C#: each type names the fields its wrappers reach, at the offsets they read, over
// the object blocks of 014's CNameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using WelneTro.UiObject;

/// <summary>
/// Explicit layout over the native point block: the CNameObject header fills the first 0x100 bytes,
/// the common point fields follow, and the class-specific value slots from 0x19c up are reached by
/// raw offsets within the 0x1e0 size.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 0x1e0)]
public unsafe struct CDevicePoint
{
    [FieldOffset(0)] public CNameObject m_NameObject;
    [FieldOffset(0x100)] public int m_nParentDeviceID;
    [FieldOffset(0x104)] public int m_nIndex;
    [FieldOffset(0x108)] public int m_nDirection;
    [FieldOffset(0x10c)] public int m_nDevicePointType;
    [FieldOffset(0x110)] public int m_nIntervalTime;
    [FieldOffset(0x114)] public int m_bSaveToDB;
    /// <summary>
    /// Holds a DateTime.ToBinary value, which SetValue writes each time it accepts a value.
    /// </summary>
    [FieldOffset(0x118)] public long m_tLastUpdateTime;
    [FieldOffset(0x120)] public ATL.CString m_strFormat;
    [FieldOffset(0x128)] public ATL.CString m_strUnit;
    [FieldOffset(0x130)] public ATL.CString m_strSaveToDBCondition;

    /// <summary>
    /// Takes a value as it comes in a point value message, in the form of the point's class, and
    /// stamps the update time. Returns false for a value too short for the class.
    /// </summary>
    public static bool SetValue(CDevicePoint* p, byte[] value)
    {
        if (value == null)
        {
            return false;
        }
        byte* b = (byte*)p;
        // The branches are tried in this order and the first class that nClassId derives from
        // picks the slot, so a class derived from two of the listed classes takes the earlier
        // branch.
        int nClassId = p->m_NameObject.m_nClassId;
        if (CClassTable.IsDerivedFrom(nClassId, (int)UiClassID.AnalogPoint))
        {
            // Analog values go to offset 420 (0x1a4), not to the 0x19c slot that float points use;
            // because AnalogPoint is tested first, a class deriving from both would take this
            // branch.
            if (value.Length < 4) return false;
            *(float*)(b + 420) = BitConverter.ToSingle(value, 0);
        }
        else if (CClassTable.IsDerivedFrom(nClassId, (int)UiClassID.FloatPoint))
        {
            // Only the first 4 bytes are read; a longer value is accepted and the rest ignored, as
            // in the other fixed-size branches.
            if (value.Length < 4) return false;
            *(float*)(b + 0x19c) = BitConverter.ToSingle(value, 0);
        }
        else if (CClassTable.IsDerivedFrom(nClassId, (int)UiClassID.NumericPoint))
        {
            if (value.Length < 4) return false;
            *(int*)(b + 0x1ac) = BitConverter.ToInt32(value, 0);
        }
        else if (CClassTable.IsDerivedFrom(nClassId, (int)UiClassID.MultiStatePoint))
        {
            if (value.Length < 4) return false;
            *(int*)(b + 0x1b8) = BitConverter.ToInt32(value, 0);
        }
        else if (CClassTable.IsDerivedFrom(nClassId, (int)UiClassID.DigitalPoint))
        {
            // A digital value is one byte written at 0x19c; the bytes after it keep whatever they
            // held.
            if (value.Length < 1) return false;
            *(b + 0x19c) = value[0];
        }
        else if (CClassTable.IsDerivedFrom(nClassId, (int)UiClassID.CardNumberPoint))
        {
            if (value.Length < 8) return false;
            *(long*)(b + 0x1a0) = BitConverter.ToInt64(value, 0);
        }
        else if (CClassTable.IsDerivedFrom(nClassId, (int)UiClassID.DateTimePoint))
        {
            // year (2 bytes), month, day, hour, minute, second, one spare byte
            if (value.Length < 8) return false;
            // BitConverter reads the year in the machine's byte order; a month, day or hour out of
            // range makes the DateTime constructor throw ArgumentOutOfRangeException instead of
            // returning false.
            DateTime time = new DateTime(BitConverter.ToInt16(value, 0), value[2], value[3], value[4], value[5], value[6]);
            *(double*)(b + 0x1a0) = time.ToOADate();
        }
        else if (CClassTable.IsDerivedFrom(nClassId, (int)UiClassID.StringPoint))
        {
            // Any length is accepted, an empty array included; bytes are decoded with
            // Encoding.Default and trailing NULs are cut, so a fixed-width "AB\0\0" becomes "AB".
            ATL.CString.Set(CStringPoint.Value((CStringPoint*)p), System.Text.Encoding.Default.GetString(value).TrimEnd('\0'));
        }
        else if (CClassTable.IsDerivedFrom(nClassId, (int)UiClassID.BinaryPoint))
        {
            // Binary values are copied into the object's Blobs with their length stored at 420;
            // see CBinaryPoint.SetValue.
            CBinaryPoint.SetValue((CBinaryPoint*)p, value);
        }
        else
        {
            // A class derived from none of the listed point classes is rejected and keeps its old
            // update time.
            return false;
        }
        // Stamped only after a value was stored, in local time, with ToBinary keeping that Kind.
        p->m_tLastUpdateTime = DateTime.Now.ToBinary();
        return true;
    }
}

public unsafe struct CAnalogPoint
{
    public static UiClassID ClassId() { return UiClassID.AnalogPoint; }
    /// <summary>
    /// Normal range bounds are floats at 0x1d0 and 0x1d4; the setters store what they are given,
    /// with no check that min is below max.
    /// </summary>
    public static float NormalMinValue(CAnalogPoint* p) { return *(float*)((byte*)p + 0x1d0); }
    public static void SetNormalMinValue(CAnalogPoint* p, float value) { *(float*)((byte*)p + 0x1d0) = value; }
    public static float NormalMaxValue(CAnalogPoint* p) { return *(float*)((byte*)p + 0x1d4); }
    public static void SetNormalMaxValue(CAnalogPoint* p, float value) { *(float*)((byte*)p + 0x1d4) = value; }
    public static char* GetConversion(ATL.CString* pString) { return pString->m_pszData; }
}

public unsafe struct CNumericPoint
{
    public static UiClassID ClassId() { return UiClassID.NumericPoint; }
    public static char* GetConversion(ATL.CString* pString) { return pString->m_pszData; }

    /// <summary>
    /// The named values of an enumerated numeric point, kept with the object.
    /// </summary>
    public static Dictionary<int, string> GetValues(CNumericPoint* p)
    {
        byte[] bytes;
        // Null when the object has no Values blob, which SetValues(null) removes; an empty
        // dictionary means a blob stored with count 0.
        if (!CNameObject.Data((CNameObject*)p).Blobs.TryGetValue("Values", out bytes))
        {
            return null;
        }
        Dictionary<int, string> values = new Dictionary<int, string>();
        BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
        // Blob layout: an int count, then for each entry an int key and a BinaryWriter
        // length-prefixed string; a cut-short blob throws EndOfStreamException here, and a
        // repeated key keeps its last name.
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            int key = reader.ReadInt32();
            values[key] = reader.ReadString();
        }
        return values;
    }

    public static void SetValues(CNumericPoint* p, Dictionary<int, string> values)
    {
        Dictionary<string, byte[]> blobs = CNameObject.Data((CNameObject*)p).Blobs;
        if (values == null)
        {
            blobs.Remove("Values");
            return;
        }
        // For {1: "On"} the blob is 01 00 00 00, 01 00 00 00, then 02 'O' 'n': the count, the key,
        // one length byte and the UTF-8 text.
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(values.Count);
        foreach (KeyValuePair<int, string> pair in values)
        {
            writer.Write(pair.Key);
            // A null name is stored as an empty string, since BinaryWriter.Write(string) rejects
            // null.
            writer.Write(pair.Value ?? string.Empty);
        }
        writer.Flush();
        blobs["Values"] = stream.ToArray();
    }
}

public struct CDigitalPoint
{
    public static UiClassID ClassId() { return UiClassID.DigitalPoint; }
}

public struct CFloatPoint
{
    public static UiClassID ClassId() { return UiClassID.FloatPoint; }
}

public struct CMultiStatePoint
{
    public static UiClassID ClassId() { return UiClassID.MultiStatePoint; }
}

public struct CCardNumberPoint
{
    public static UiClassID ClassId() { return UiClassID.CardNumberPoint; }
}

public unsafe struct CStringPoint
{
    public static UiClassID ClassId() { return UiClassID.StringPoint; }
    /// <summary>
    /// Points at offset 0x1a0 of the block, the slot SetValue's string branch writes through.
    /// </summary>
    public static ATL.CString* Value(CStringPoint* p) { return (ATL.CString*)((byte*)p + 0x1a0); }
}

/// <summary>
/// The value is a native buffer (pointer at 0x1a0) with its length at 420.
/// </summary>
public unsafe struct CBinaryPoint
{
    public static UiClassID ClassId() { return UiClassID.BinaryPoint; }

    public static byte[] GetValue(CBinaryPoint* p)
    {
        byte[] bytes;
        CNameObject.Data((CNameObject*)p).Blobs.TryGetValue("Value", out bytes);
        // A missing blob reads as an empty array, and a clone is returned so the caller cannot
        // change the stored bytes.
        return (bytes == null) ? new byte[0] : (byte[])bytes.Clone();
    }

    public static void SetValue(CBinaryPoint* p, byte[] value)
    {
        // value must not be null; the stored copy is independent of the caller's array, and the
        // int at 420 mirrors its length.
        CNameObject.Data((CNameObject*)p).Blobs["Value"] = (byte[])value.Clone();
        *(int*)((byte*)p + 420) = value.Length;
    }
}

/// <summary>
/// The value is an OLE date (a double at 0x1a0).
/// </summary>
public unsafe struct CDateTimePoint
{
    public static UiClassID ClassId() { return UiClassID.DateTimePoint; }
    /// <summary>
    /// Every getter converts the double at 0x1a0 afresh, so reading all six parts does six
    /// conversions; FromOADate throws ArgumentException for a double outside the OLE date range.
    /// </summary>
    private static DateTime Get(CDateTimePoint* p) { return DateTime.FromOADate(*(double*)((byte*)p + 0x1a0)); }
    public static int GetYear(CDateTimePoint* p) { return Get(p).Year; }
    public static byte GetMonth(CDateTimePoint* p) { return (byte)Get(p).Month; }
    public static byte GetDay(CDateTimePoint* p) { return (byte)Get(p).Day; }
    public static byte GetHour(CDateTimePoint* p) { return (byte)Get(p).Hour; }
    public static byte GetMinute(CDateTimePoint* p) { return (byte)Get(p).Minute; }
    public static byte GetSecond(CDateTimePoint* p) { return (byte)Get(p).Second; }
}

public unsafe struct CDeviceChannel
{
    public static UiClassID ClassId() { return UiClassID.DeviceChannel; }
    public static uint ChannelNum(CDeviceChannel* p) { return *(uint*)((byte*)p + 0x100); }
    public static void SetChannelNum(CDeviceChannel* p, uint value) { *(uint*)((byte*)p + 0x100) = value; }
}

public unsafe struct CComChannel
{
    public static UiClassID ClassId() { return UiClassID.ComChannel; }
    public static uint ComNum(CComChannel* p) { return *(uint*)((byte*)p + 0x104); }
    public static void SetComNum(CComChannel* p, uint value) { *(uint*)((byte*)p + 0x104) = value; }
}

public unsafe struct CDeviceScheduledTask
{
    public static UiClassID ClassId() { return UiClassID.DeviceScheduledTask; }
    /// <summary>
    /// The action count is read-only here; only the scheme table at 0x104 has a setter.
    /// </summary>
    public static uint ActionCount(CDeviceScheduledTask* p) { return *(uint*)((byte*)p + 0x100); }
    public static uint SchemeTable(CDeviceScheduledTask* p) { return *(uint*)((byte*)p + 0x104); }
    public static void SetSchemeTable(CDeviceScheduledTask* p, uint value) { *(uint*)((byte*)p + 0x104) = value; }
}

public unsafe struct CLinkageClass
{
    public static UiClassID ClassId() { return UiClassID.LinkageClass; }
    public static uint Version(CLinkageClass* p) { return *(uint*)((byte*)p + 0x100); }
    public static void SetVersion(CLinkageClass* p, uint value) { *(uint*)((byte*)p + 0x100) = value; }
    public static int Attrib(CLinkageClass* p) { return *(int*)((byte*)p + 0x104); }
}

public unsafe struct CLinkageTemplate
{
    public static UiClassID ClassId() { return UiClassID.LinkageTemplate; }
    public static uint LinkageClass(CLinkageTemplate* p) { return *(uint*)((byte*)p + 0x100); }
    public static void SetLinkageClass(CLinkageTemplate* p, uint value) { *(uint*)((byte*)p + 0x100) = value; }
    public static uint DelayTime(CLinkageTemplate* p) { return *(uint*)((byte*)p + 0x104); }
    public static void SetDelayTime(CLinkageTemplate* p, uint value) { *(uint*)((byte*)p + 0x104) = value; }
}

public struct CVirtualDevice
{
    public static UiClassID ClassId() { return UiClassID.VirtualDevice; }
}

/// <summary>
/// Three 4-byte fields after the 0x100-byte header end at 0x10c; Size pads the struct to 0x110.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 0x110)]
public struct CAlarmClass
{
    [FieldOffset(0)] public CNameObject m_NameObject;
    [FieldOffset(0x100)] public int m_bInherent;
    [FieldOffset(0x104)] public uint m_nLevel;
    [FieldOffset(0x108)] public uint m_nVersion;
}

/// <summary>
/// An alarm record as the server reports it: class, level, source and parameters.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct _AlarmInfo
{
    /// <summary>
    /// Sequential layout: four ints, tTime at byte 16 where it is 8-aligned, then eight ints, 48
    /// bytes in all; GetAlarmInfo fills it field by field.
    /// </summary>
    public int nAlarmClass;
    public int nLevel;
    public int nSourceClass;
    public int nSourceId;
    public long tTime;
    /// <summary>
    /// An inline array of eight ints; UiAlarm copies at most eight parameters into it.
    /// </summary>
    public fixed int Param[8];
}
