/*
 * Wraps a native file object through a raw pointer. Its length, name and MD5 are read straight
 * from fixed byte offsets in that object, and the file bytes are kept as the "FileData" blob of
 * NativeData. Each subclass hands its own class id and factory to UiNameObject.AddTypeCreator
 * through its own Init_NameObject. The map template subclass parses a "Cells" blob into keyed cell
 * data. The plan manager parses its file bytes into two object-plan tables and an alarm-plan
 * table, which it reads in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WelneTro.UiObject
{
  /// <summary>
  /// Wraps a native file object: a named file (map template, custom map cell, certificate
  /// template, plan...) kept by the server with its length, MD5 and bytes.
  /// </summary>
  public class UiFileObject : UiNameObject
  {
    /// <summary>
    /// SetObject sets this pointer, and every offset property reads or writes through it, so
    /// SetObject must run before any of them is used.
    /// </summary>
    protected unsafe byte* m_pFileObject;

    public UiFileObject(IntPtr pObject) : base(pObject)
    {
      // Fills m_pFileObject for this pointer, so that the offset properties have memory to read.
      this.SetObject(pObject);
    }

    /// <summary>
    /// The factory that Init_NameObject registers. It is declared with new because static members
    /// hide the base member and cannot override it.
    /// </summary>
    public static new UiNameObject CreateCore(IntPtr ptr)
    {
      return new UiFileObject(ptr);
    }

    public new static void Init_NameObject()
    {
      // Static members are not inherited, so each subclass repeats this with its own ClassId and
      // CreateCore, and each class's Init_NameObject has to be called.
      UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiFileObject.CreateCore));
    }

    public override unsafe void SetObject(IntPtr pObject)
    {
      base.SetObject(pObject);
      // The base class sets up its own state first, and this class then keeps the same object as a
      // byte pointer for offset arithmetic.
      this.m_pFileObject = (byte*) UiNameObject.IntPtrToObjectPtr(pObject);
    }

    public new static UiClassID ClassId
    {
      get { return UiClassID.FileObject; }
    }

    public unsafe ulong FileLength
    {
      // An 8-byte unsigned value at offset 0x100 of the native object; the setter writes that
      // memory in place.
      get { return *((ulong*) (this.m_pFileObject + 0x100)); }
      set { *((ulong*) (this.m_pFileObject + 0x100)) = value; }
    }

    public unsafe string FileName
    {
      // A native CString at offset 0x108, read and written through the ATL.CString helpers.
      get { return ATL.CString.Get((ATL.CString*) (this.m_pFileObject + 0x108)); }
      set { ATL.CString.Set((ATL.CString*) (this.m_pFileObject + 0x108), value); }
    }

    public unsafe string FileMD5
    {
      // A native CString at offset 0x110, handled the same way as FileName.
      get { return ATL.CString.Get((ATL.CString*) (this.m_pFileObject + 0x110)); }
      set { ATL.CString.Set((ATL.CString*) (this.m_pFileObject + 0x110), value); }
    }

    /// <summary>
    /// A copy of the file's bytes; null when the object holds none.
    /// </summary>
    public byte[] GetFileData()
    {
      byte[] bytes;
      CNameObjectData data = this.NativeData;
      // Returns a clone, so a caller who changes the array leaves the stored blob untouched. The
      // result is null when there is no native data or no "FileData" entry.
      return (data != null && data.Blobs.TryGetValue("FileData", out bytes)) ? (byte[]) bytes.Clone() : null;
    }

    public void SetFileData(byte[] fileData)
    {
      CNameObjectData data = this.NativeData;
      // With no native data, the call does nothing and reports nothing.
      if (data == null)
      {
        return;
      }
      if (fileData == null)
      {
        // Passing null removes the entry, so GetFileData returns null afterwards.
        data.Blobs.Remove("FileData");
      }
      else
      {
        // Stores a copy, so later changes to the caller's array do not reach the blob.
        data.Blobs["FileData"] = (byte[]) fileData.Clone();
      }
    }
  }

  /// <summary>
  /// This subclass and the three that follow add only their own class id and factory to
  /// UiFileObject.
  /// </summary>
  public class UiCertTemplateFileObject : UiFileObject
  {
    public UiCertTemplateFileObject(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiCertTemplateFileObject(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiCertTemplateFileObject.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.CertTemplateFileObject; } }
  }

  public class UiCertTemplateGroupFileObject : UiFileObject
  {
    public UiCertTemplateGroupFileObject(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiCertTemplateGroupFileObject(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiCertTemplateGroupFileObject.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.UiCertTemplateGroupFileObject; } }
  }

  public class UiPlanFileObject : UiFileObject
  {
    public UiPlanFileObject(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiPlanFileObject(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiPlanFileObject.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.UiPlanFileObject; } }
  }

  public class UiSimpleMapTemplateFileObject : UiFileObject
  {
    public UiSimpleMapTemplateFileObject(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiSimpleMapTemplateFileObject(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiSimpleMapTemplateFileObject.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.SimpleMapTemplateFileObject; } }

    /// <summary>
    /// The template's ornament cells: the data of each cell bound to no object.
    /// </summary>
    public void GetOrnamentCell(ref List<byte[]> cells)
    {
      // The caller must pass a list that is not null. Cells are appended to it in blob order, and
      // the list is never replaced.
      foreach (KeyValuePair<UiMJobjectKey, byte[]> cell in this.ReadCells())
      {
        if (cell.Key.ClassID == 0)
        {
          cells.Add(cell.Value);
        }
      }
    }

    /// <summary>
    /// The template's custom cells: the data of each cell bound to a custom cell, by that cell's key.
    /// </summary>
    public void GetAllMapCustomCellInfo(ref Dictionary<UiMJobjectKey, List<byte[]>> cells)
    {
      foreach (KeyValuePair<UiMJobjectKey, byte[]> cell in this.ReadCells())
      {
        // Cells with ClassID 0 are ornament cells, which GetOrnamentCell reports, so they are left
        // out here.
        if (cell.Key.ClassID == 0)
        {
          continue;
        }
        List<byte[]> list;
        // Cells that share a key are grouped into one list. Keys already in the caller's
        // dictionary are extended, not reset.
        if (!cells.TryGetValue(cell.Key, out list))
        {
          list = new List<byte[]>();
          cells.Add(cell.Key, list);
        }
        list.Add(cell.Value);
      }
    }

    /// <summary>
    /// The cells kept with the template, each as its index header (bound class, bound id,
    /// attribute class, attribute id, long index id, int data length) followed by its data.
    /// </summary>
    private List<KeyValuePair<UiMJobjectKey, byte[]>> ReadCells()
    {
      List<KeyValuePair<UiMJobjectKey, byte[]>> cells = new List<KeyValuePair<UiMJobjectKey, byte[]>>();
      byte[] bytes;
      CNameObjectData data = this.NativeData;
      // When there is no native data or no "Cells" blob, the result is an empty list, not null.
      if (data == null || !data.Blobs.TryGetValue("Cells", out bytes))
      {
        return cells;
      }
      BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
      // 28 is the header size: four Int32 values (16 bytes), one Int64 (8) and the Int32 length
      // (4). The loop stops once less than a full header remains, so trailing bytes are ignored.
      // For example, a 33-byte blob whose length field is 5 gives one 5-byte cell.
      while (reader.BaseStream.Length - reader.BaseStream.Position >= 28)
      {
        UiMJobjectKey key = new UiMJobjectKey();
        key.ClassID = reader.ReadInt32();
        key.ID = reader.ReadInt32();
        // The attribute class, attribute id and index id are read only to move past them.
        reader.ReadInt32();
        reader.ReadInt32();
        reader.ReadInt64();
        int length = reader.ReadInt32();
        // ReadBytes returns fewer bytes when the length goes past the end, and the loop then ends.
        cells.Add(new KeyValuePair<UiMJobjectKey, byte[]>(key, reader.ReadBytes(length)));
      }
      return cells;
    }
  }

  public class UiMapCustomCellFileObject : UiFileObject
  {
    public UiMapCustomCellFileObject(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiMapCustomCellFileObject(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiMapCustomCellFileObject.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.MapCustomCellFileObject; } }

    /// <summary>
    /// A new, empty custom cell.
    /// </summary>
    public static UiMapCustomCellFileObject CreateObject()
    {
      return UiNameObject.CreateObject(ClassId) as UiMapCustomCellFileObject;
    }
  }

  /// <summary>
  /// The plan manager: which plan file belongs to which object or alarm. Its file holds, per
  /// server number, the object plans (old and new key form: class and object id as one long, to
  /// plan ids by index) and then the alarm plans (alarm attribute id to plan file id).
  /// </summary>
  public class UiPlanManager : UiFileObject
  {
    public UiPlanManager(IntPtr pObject) : base(pObject) { }
    public static new UiNameObject CreateCore(IntPtr ptr) { return new UiPlanManager(ptr); }
    public new static void Init_NameObject() { UiNameObject.AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiPlanManager.CreateCore)); }
    public new static UiClassID ClassId { get { return UiClassID.UiPlanManager; } }

    /// <summary>
    /// Each get parses the file bytes again and returns a new dictionary, so changes to it are
    /// never written back.
    /// </summary>
    public Dictionary<int, Dictionary<long, Dictionary<int, int>>> DicObjectPlanFile
    {
      get { return this.ReadPlans(0); }
    }

    /// <summary>
    /// The new-form table sits after the old one, so ReadPlans(1) skips the old table first.
    /// </summary>
    public Dictionary<int, Dictionary<long, Dictionary<int, int>>> DicNewObjectPlanFile
    {
      get { return this.ReadPlans(1); }
    }

    public Dictionary<int, int> DicAlarmPlanFile
    {
      get
      {
        Dictionary<int, int> plans = new Dictionary<int, int>();
        BinaryReader reader = this.OpenPlans();
        if (reader != null)
        {
          // The alarm table follows both object tables, so both are skipped before its count is
          // read.
          this.SkipObjectPlans(reader);
          this.SkipObjectPlans(reader);
          int count = reader.ReadInt32();
          for (int i = 0; i < count; i++)
          {
            int key = reader.ReadInt32();
            // If an alarm attribute id appears twice, the later plan id wins.
            plans[key] = reader.ReadInt32();
          }
        }
        return plans;
      }
    }

    private BinaryReader OpenPlans()
    {
      byte[] bytes = this.GetFileData();
      // 12 bytes is the smallest valid file: three Int32 counts, all zero (two object-table server
      // counts and the alarm count). Anything shorter yields null, and every getter then returns
      // an empty dictionary.
      return (bytes == null || bytes.Length < 12) ? null : new BinaryReader(new MemoryStream(bytes));
    }

    private Dictionary<int, Dictionary<long, Dictionary<int, int>>> ReadPlans(int table)
    {
      Dictionary<int, Dictionary<long, Dictionary<int, int>>> plans = new Dictionary<int, Dictionary<long, Dictionary<int, int>>>();
      BinaryReader reader = this.OpenPlans();
      if (reader == null)
      {
        return plans;
      }
      if (table == 1)
      {
        this.SkipObjectPlans(reader);
      }
      // Layout: a server count; then, for each server, its number and an object count; then, for
      // each object, a long key, a pair count and that many (index, plan id) Int32 pairs.
      int servers = reader.ReadInt32();
      for (int i = 0; i < servers; i++)
      {
        int serverNO = reader.ReadInt32();
        Dictionary<long, Dictionary<int, int>> objects = new Dictionary<long, Dictionary<int, int>>();
        int count = reader.ReadInt32();
        for (int j = 0; j < count; j++)
        {
          long key = reader.ReadInt64();
          Dictionary<int, int> files = new Dictionary<int, int>();
          int n = reader.ReadInt32();
          for (int k = 0; k < n; k++)
          {
            int index = reader.ReadInt32();
            // If an index repeats within one object, the later plan id wins.
            files[index] = reader.ReadInt32();
          }
          objects[key] = files;
        }
        plans[serverNO] = objects;
      }
      return plans;
    }

    private void SkipObjectPlans(BinaryReader reader)
    {
      int servers = reader.ReadInt32();
      for (int i = 0; i < servers; i++)
      {
        reader.ReadInt32();
        int count = reader.ReadInt32();
        for (int j = 0; j < count; j++)
        {
          reader.ReadInt64();
          // Each pair takes 8 bytes (two Int32 values), so n pairs are skipped by seeking 8·n
          // bytes; for example, 3 pairs skip 24 bytes.
          reader.BaseStream.Seek(8 * reader.ReadInt32(), SeekOrigin.Current);
        }
      }
    }
  }
}
