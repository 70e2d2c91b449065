/*
 * Connects a managed wrapper to the native block it stands for and routes its names, areas, images
 * and named records to the block's managed record. Wrappers share a block through its hold count:
 * SetObject takes a hold, DeleteCNameObject drops it, and the last drop deletes the block. Wrap
 * builds wrappers for new or loaded blocks using the creators registered by AddTypeCreator, and
 * SaveData and ToBytes turn a block back into bytes. Accessors go through NativeData, which is
 * null while no block is bound, so reads then give empty values and writes do nothing.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The half of UiNameObject that binds the wrapper to its native object: the creator registry,
    /// creation from saved bytes and back, names, areas and images.
    /// </summary>
    public partial class UiNameObject
    {
        ~UiNameObject()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Binds this wrapper to a native object; the wrapper holds the object until it is
        /// disposed, so several wrappers may share one object.
        /// </summary>
        public virtual unsafe void SetObject(IntPtr pObject)
        {
            CNameObject* pNew = (CNameObject*) IntPtrToObjectPtr(pObject);
            // Binding the block already held changes nothing. Otherwise the new block gains a hold
            // before the old one is let go, and a zero pointer simply unbinds.
            if (pNew != this.m_pObject)
            {
                if (pNew != null)
                {
                    CNameObject.AddRef(pNew);
                }
                this.DeleteCNameObject();
                this.m_pObject = pNew;
            }
            // The helper objects are made once, on the first bind. They keep working after a
            // rebind because they read the owner's NativeData on each call.
            if (this.ObjectAttribute == null)
            {
                this.ObjectAttribute = new UiNameObjectAttribute(this);
                this.ObjectExtData = new UiNameObjectExtData(this);
                this.ObjectProperty = new UiNameObjectProperty(this);
            }
        }

        public static unsafe void* IntPtrToObjectPtr(IntPtr pObject)
        {
            return pObject.ToPointer();
        }

        /// <summary>
        /// Lets go of the native object; the last wrapper that holds it deletes it.
        /// </summary>
        protected unsafe void DeleteCNameObject()
        {
            CNameObject* pObject = this.m_pObject;
            // The field is cleared before releasing, so a second call finds null and does not
            // release twice.
            this.m_pObject = null;
            if (pObject != null)
            {
                CNameObject.Release(pObject);
            }
        }

        protected internal unsafe CNameObjectData NativeData
        {
            get
            {
                return (this.m_pObject == null) ? null : CNameObject.Data(this.m_pObject);
            }
        }

        /// <summary>
        /// A reader over the named record the object keeps with it; null when it has none.
        /// </summary>
        protected System.IO.BinaryReader ReadBlob(string name)
        {
            byte[] bytes;
            CNameObjectData data = this.NativeData;
            if (data == null || !data.Blobs.TryGetValue(name, out bytes))
            {
                return null;
            }
            return new System.IO.BinaryReader(new System.IO.MemoryStream(bytes));
        }

        /// <summary>
        /// Runs write into a fresh buffer and stores the result under name, replacing any earlier
        /// record; when no block is bound, write is never called. Records travel only with the base
        /// part, so they survive just those saves and loads whose masks include
        /// ObjectSaveDataMaskBase.
        /// </summary>
        protected void WriteBlob(string name, Action<System.IO.BinaryWriter> write)
        {
            CNameObjectData data = this.NativeData;
            if (data == null)
            {
                return;
            }
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
            write(writer);
            writer.Flush();
            data.Blobs[name] = stream.ToArray();
        }

        public static void AddTypeCreator(UiClassID classId, Func<IntPtr, UiNameObject> creator)
        {
            // The registry is shared static state, and a later registration for the same class id
            // replaces the earlier one.
            lock (sm_dicCreators)
            {
                sm_dicCreators[classId] = creator;
            }
        }

        public static UiNameObject CreateCore(IntPtr ptr)
        {
            return new UiNameObject(ptr);
        }

        public static void Init_NameObject()
        {
            AddTypeCreator(ClassId, new Func<IntPtr, UiNameObject>(UiNameObject.CreateCore));
        }

        /// <summary>
        /// Wraps a native object in the class registered for its class id, or for its nearest
        /// registered parent class; the base class when none is registered.
        /// </summary>
        private static unsafe UiNameObject Wrap(CNameObject* pObject)
        {
            Func<IntPtr, UiNameObject> creator = null;
            lock (sm_dicCreators)
            {
                // Walks from the object's class up through its parents until a creator is found or
                // UnKnow is reached. For example, an unregistered class whose parent is registered
                // gets the parent's creator.
                for (UiClassID classId = (UiClassID) pObject->m_nClassId; classId != UiClassID.UnKnow; classId = GetParentClassID(classId))
                {
                    if (sm_dicCreators.TryGetValue(classId, out creator))
                    {
                        break;
                    }
                }
            }
            IntPtr ptr = ObjectPtrToIntPtr(pObject);
            // This is a temporary hold. If the wrapper took its own hold, the release below leaves
            // the count at one. If the creator took none or threw, that release deletes the block,
            // so it is not left without an owner.
            CNameObject.AddRef(pObject);
            try
            {
                return (creator != null) ? creator(ptr) : new UiNameObject(ptr);
            }
            finally
            {
                CNameObject.Release(pObject);
            }
        }

        /// <summary>
        /// A new, empty object of the class.
        /// </summary>
        public static unsafe UiNameObject CreateObject(UiClassID classId)
        {
            return Wrap(CNameObject.Create((int) classId));
        }

        public static unsafe UiNameObject CreateObject(IntPtr pObjectData, int nObjectDataLength, UiObjectSaveMode nObjectDataMask)
        {
            // Null when Load refuses the bytes.
            CNameObject* pObject = CNameObject.Load((byte*) pObjectData.ToPointer(), nObjectDataLength, (uint) nObjectDataMask);
            if (pObject == null)
            {
                return null;
            }
            return Wrap(pObject);
        }

        public static unsafe UiNameObject CreateObject(byte[] objectData, int offSet, int objectDataLength, UiObjectSaveMode nObjectDataMask)
        {
            // Checked before indexing so the fixed statement cannot throw; for example a 100-byte
            // array with offset 90 and length 20 is refused.
            if (objectData == null || offSet < 0 || objectDataLength <= 0 || offSet + objectDataLength > objectData.Length)
            {
                return null;
            }
            // The array is pinned only while loading. Load copies everything it needs, so the
            // pointer is not kept afterwards.
            fixed (byte* pData = &objectData[offSet])
            {
                return CreateObject(new IntPtr(pData), objectDataLength, nObjectDataMask);
            }
        }

        /// <summary>
        /// Writes the object's saved bytes to pObjectData. With a zero pointer, or a buffer that
        /// is too small, only the needed length is reported and 0 returned; else the length
        /// written is returned.
        /// </summary>
        public unsafe int SaveData(IntPtr pObjectData, ref int pnObjectDataLength, UiObjectSaveMode nObjectDataMask)
        {
            if (this.m_pObject == null)
            {
                pnObjectDataLength = 0;
                return 0;
            }
            // The bytes are built on every call, including calls that only ask for the length.
            byte[] bytes = CNameObject.Save(this.m_pObject, (uint) nObjectDataMask);
            // Meant for two calls: pass zero to learn the length, then a buffer of that size. For
            // example, with 120 bytes needed and a given length of 100, the length is set to 120
            // and 0 is returned.
            if (pObjectData == IntPtr.Zero || pnObjectDataLength < bytes.Length)
            {
                pnObjectDataLength = bytes.Length;
                return 0;
            }
            Marshal.Copy(bytes, 0, pObjectData, bytes.Length);
            pnObjectDataLength = bytes.Length;
            return bytes.Length;
        }

        public int SaveData(IntPtr pObjectData, ref int pnObjectDataLength)
        {
            return this.SaveData(pObjectData, ref pnObjectDataLength, UiObjectSaveMode.ObjectSaveDataMaskAll);
        }

        public unsafe byte[] ToBytes(UiObjectSaveMode nObjectDataMask)
        {
            if (this.m_pObject == null)
            {
                return null;
            }
            return CNameObject.Save(this.m_pObject, (uint) nObjectDataMask);
        }

        public byte[] ToBytes()
        {
            return this.ToBytes(UiObjectSaveMode.ObjectSaveDataMaskAll);
        }

        public static HashSet<UiClassID> GetChildClassID(UiClassID parentClassID)
        {
            HashSet<UiClassID> children = new HashSet<UiClassID>();
            // Duplicate child ids collapse into one entry.
            foreach (int nChild in CClassTable.GetChildren((int) parentClassID))
            {
                children.Add((UiClassID) nChild);
            }
            return children;
        }

        public string FullName
        {
            get
            {
                CNameObjectData data = this.NativeData;
                return (data == null) ? string.Empty : data.FullName;
            }
            set
            {
                CNameObjectData data = this.NativeData;
                if (data != null)
                {
                    // Null is stored as empty, so Save never meets a null name.
                    data.FullName = value ?? string.Empty;
                }
            }
        }

        public string Description
        {
            get
            {
                CNameObjectData data = this.NativeData;
                return (data == null) ? string.Empty : data.Description;
            }
            set
            {
                CNameObjectData data = this.NativeData;
                if (data != null)
                {
                    data.Description = value ?? string.Empty;
                }
            }
        }

        public unsafe DateTime ModifyTime
        {
            get
            {
                // The field holds DateTime.ToBinary and sits in the saved block, so the time is
                // saved with the base part.
                return (this.m_pObject == null) ? DateTime.MinValue : DateTime.FromBinary(this.m_pObject->m_tModifyTime);
            }
            set
            {
                if (this.m_pObject != null)
                {
                    this.m_pObject->m_tModifyTime = value.ToBinary();
                }
            }
        }

        /// <summary>
        /// The areas the object belongs to; a copy is read and written.
        /// </summary>
        public HashSet<int> AreaIDs
        {
            get
            {
                CNameObjectData data = this.NativeData;
                // Copies are made in both directions, so changing the returned set has no effect
                // until it is assigned back.
                return (data == null) ? new HashSet<int>() : new HashSet<int>(data.AreaIDs);
            }
            set
            {
                CNameObjectData data = this.NativeData;
                if (data != null)
                {
                    data.AreaIDs = (value == null) ? new HashSet<int>() : new HashSet<int>(value);
                }
            }
        }

        public Dictionary<int, ImageInfo> GetAllImageInfo()
        {
            CNameObjectData data = this.NativeData;
            // A new dictionary over the same entries, keyed by image index.
            return (data == null) ? new Dictionary<int, ImageInfo>() : new Dictionary<int, ImageInfo>(data.Images);
        }

        public void ClearPhotoImage(int index)
        {
            // A null bitmap removes the entry, so the time passed here is never stored.
            this.SetPhotoImage(index, DateTime.Now, null);
        }

        public void SetPhotoImage(int index, DateTime lastTime, byte[] bitmap)
        {
            CNameObjectData data = this.NativeData;
            if (data == null)
            {
                return;
            }
            // A null bitmap removes the entry; any other bitmap replaces the entry for that index.
            if (bitmap == null)
            {
                data.Images.Remove(index);
                return;
            }
            ImageInfo info = new ImageInfo();
            info.Index = index;
            info.LastTime = lastTime;
            info.Bitmap = bitmap;
            data.Images[index] = info;
        }
    }
}
