/*
 * Wraps a native name object, held as the pointer m_pObject, in a disposable managed class. Its
 * properties read and write through Module1 native calls; when the pointer is null, getters return
 * fixed defaults and setters do nothing. Static helpers ask the native side about the class
 * hierarchy and map class IDs to property enum types. The object-copy CreateObject calls SaveData
 * twice, once to learn a length and once to fill a CoTaskMem buffer, then builds a new object from
 * that buffer and frees it. Both the explicit and the finalizer dispose paths end in
 * DeleteCNameObject.
 */
namespace WelneTro.UiObject
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class UiNameObject : IDisposable
    {
        /// <summary>
        /// The NameObjectAttribute setter edits this instance in place rather than replacing it, so
        /// it must be non-null before that setter runs.
        /// </summary>
        public UiNameObjectAttribute ObjectAttribute;
        public UiNameObjectExtData ObjectExtData;
        public UiNameObjectProperty ObjectProperty;
        protected unsafe CLINameObject* m_pCacheObject;
        /// <summary>
        /// A static map from class ID to a factory that takes a native pointer. All instances share
        /// it, and TestGetDicCount reports how many entries it holds.
        /// </summary>
        protected static Dictionary<UiClassID, Func<IntPtr, UiNameObject>> sm_dicCreators = new Dictionary<UiClassID, Func<IntPtr, UiNameObject>>();
        /// <summary>
        /// Every instance property reads this native pointer. When it is null, each getter falls
        /// back to a default such as -1, UnKnow or 0.
        /// </summary>
        protected unsafe CNameObject* m_pObject;

        public UiNameObject(IntPtr pObject)
        {
            this.SetObject(pObject);
        }

        /// <summary>
        /// Passes a zero IntPtr to SetObject, the same path the pointer constructor takes.
        /// </summary>
        public UiNameObject()
        {
            IntPtr pObject = new IntPtr(0);
            this.SetObject(pObject);
        }

        /// <summary>
        /// Builds the text from the public properties, so an instance with no native object shows
        /// ServerNO 0, ClassID UnKnow and Id -1.
        /// </summary>
        public override string ToString()
        {
            return string.Format("ServerNO({0}) NameObject(ClassID: {1}, Id: {2}, FullName: {3})", new object[] { this.ServerNO, this.ObjectClassId, this.Id, this.FullName });
        }

        /// <summary>
        /// The explicit Dispose path; it reaches the same delete as the finalizer path.
        /// </summary>
        private void DisposeNativeObject()
        {
            this.DeleteCNameObject();
        }

        private void FinalizeNativeObject()
        {
            this.DeleteCNameObject();
        }

        /// <summary>
        /// Only wraps the raw address in an IntPtr; ownership of the native object is unchanged.
        /// </summary>
        public static unsafe IntPtr ObjectPtrToIntPtr(void* pObject)
        {
            return new IntPtr(pObject);
        }

        public unsafe IntPtr GetIntPtr()
        {
            return new IntPtr(this.m_pObject);
        }

        /// <summary>
        /// Only Area gives a value: for example, Area with propertyId 3 returns (AreaProperty)3,
        /// boxed. The cast does not check that 3 is a defined member. Every other class ID returns
        /// null.
        /// </summary>
        public static object GetObjectPropertyEnum(UiClassID classId, int propertyId)
        {
            object propertyEnum;
            if (classId == UiClassID.Area)
            {
                propertyEnum = (AreaProperty) propertyId;
            }
            else
            {
                propertyEnum = null;
            }
            return propertyEnum;
        }

        /// <summary>
        /// Matches class IDs exactly, so only Device, Area and AreaGroup map to an enum type and
        /// all others return null. GetUiClasssIDPropertyEnum checks derivation instead.
        /// </summary>
        public static Type GetObjectPropertyEnumType(UiClassID classId)
        {
            if (classId != UiClassID.Device)
            {
                if (classId == UiClassID.Area)
                {
                    return typeof(AreaProperty);
                }
                if (classId == UiClassID.AreaGroup)
                {
                    return typeof(AreaGroupProperty);
                }
            }
            else
            {
                return typeof(DeviceProperty);
            }
            return null;
        }

        public static UiClassID ClassId
        {
            get
            {
                return (UiClassID) Module1.ObjNameObjectClassId();
            }
        }

        public static int TestGetDicCount
        {
            get
            {
                return sm_dicCreators.Count;
            }
        }

        /// <summary>
        /// Returns -1 when there is no native object. The setter passes the value as uint, so a
        /// negative Id such as -1 reaches the native side as 4294967295.
        /// </summary>
        public virtual unsafe int Id
        {
            get
            {
                int id;
                if (this.m_pObject == null)
                {
                    id = -1;
                }
                else
                {
                    id = (int) Module1.CNameObject_GetId(this.m_pObject);
                }
                return id;
            }
            set
            {
                if (this.m_pObject != null)
                {
                    Module1.CNameObject_SetId(this.m_pObject, (uint) value);
                }
            }
        }

        public virtual unsafe UiClassID ObjectClassId
        {
            get
            {
                UiClassID classId;
                if (this.m_pObject == null)
                {
                    classId = UiClassID.UnKnow;
                }
                else
                {
                    classId = (UiClassID) Module1.CNameObject_GetClassId(this.m_pObject);
                }
                return classId;
            }
        }

        /// <summary>
        /// Reports ObjectSaveDataMaskNone when no native object is attached.
        /// </summary>
        public unsafe UiObjectSaveMode SaveMode
        {
            get
            {
                UiObjectSaveMode saveMode;
                if (this.m_pObject == null)
                {
                    saveMode = UiObjectSaveMode.ObjectSaveDataMaskNone;
                }
                else
                {
                    saveMode = (UiObjectSaveMode) Module1.CNameObject_GetSaveMode(this.m_pObject);
                }
                return saveMode;
            }
        }

        /// <summary>
        /// The native value is a uint that is reinterpreted as int in both directions. Reads give 0
        /// when no native object is attached.
        /// </summary>
        public virtual unsafe int Attribute
        {
            get
            {
                int attribute;
                if (this.m_pObject == null)
                {
                    attribute = 0;
                }
                else
                {
                    attribute = (int) Module1.CNameObject_GetAttribute(this.m_pObject);
                }
                return attribute;
            }
            set
            {
                if (this.m_pObject != null)
                {
                    Module1.CNameObject_SetAttribute(this.m_pObject, (uint) value);
                }
            }
        }

        public UiNameObjectAttribute NameObjectAttribute
        {
            get
            {
                return this.ObjectAttribute;
            }
            // Copies the contents of value rather than keeping the reference. It first clears
            // every class ID in the current map, then adds each attribute from value, class by
            // class. If value's map is null, the current attributes are left as they are.
            set
            {
                Dictionary<UiClassID, HashSet<int>> objectAttribute = value.GetObjectAttribute();
                if (objectAttribute != null)
                {
                    Dictionary<UiClassID, HashSet<int>> currentAttribute = this.ObjectAttribute.GetObjectAttribute();
                    foreach (KeyValuePair<UiClassID, HashSet<int>> pair in currentAttribute)
                    {
                        this.ObjectAttribute.ClearAttribute(pair.Key);
                    }
                    foreach (KeyValuePair<UiClassID, HashSet<int>> pair2 in objectAttribute)
                    {
                        HashSet<int>.Enumerator enumerator = pair2.Value.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            int attribute = enumerator.Current;
                            this.ObjectAttribute.AddAttribute(pair2.Key, attribute);
                        }
                    }
                }
            }
        }

        public UiNameObjectProperty NameObjectProperty
        {
            get
            {
                return this.ObjectProperty;
            }
        }

        /// <summary>
        /// Returns 0 when no native object is attached.
        /// </summary>
        public unsafe int PrivateData
        {
            get
            {
                int privateData = 0;
                if (this.m_pObject != null)
                {
                    privateData = (int) Module1.CNameObject_GetPrivateData(this.m_pObject);
                }
                return privateData;
            }
        }

        /// <summary>
        /// Tests Device, Server, Area and AreaGroup in that order, and the first match wins. A
        /// class derived from none of them yields typeof(object), not null.
        /// </summary>
        public static Type GetUiClasssIDPropertyEnum(UiClassID classID)
        {
            if (IsDerivedFrom(classID, UiClassID.Device))
            {
                return typeof(DeviceProperty);
            }
            if (IsDerivedFrom(classID, UiClassID.Server))
            {
                return typeof(ServerProperty);
            }
            if (IsDerivedFrom(classID, UiClassID.Area))
            {
                return typeof(AreaProperty);
            }
            if (IsDerivedFrom(classID, UiClassID.AreaGroup))
            {
                return typeof(AreaGroupProperty);
            }
            return typeof(object);
        }

        /// <summary>
        /// Looks up index in the GetAllImageInfo map and returns null when that index has no entry.
        /// </summary>
        public virtual ImageInfo GetImageInfo(int index)
        {
            ImageInfo info;
            Dictionary<int, ImageInfo> infos = this.GetAllImageInfo();
            ImageInfo entry = null;
            if (!infos.TryGetValue(index, out entry))
            {
                info = null;
            }
            else
            {
                info = entry;
            }
            return info;
        }

        public byte[] DefalutIamgeBytes
        {
            // The default image is the one stored at index 0. The getter returns null if there is
            // no image map or no entry 0.
            get
            {
                Dictionary<int, ImageInfo> allImageInfo = this.GetAllImageInfo();
                if (allImageInfo == null)
                {
                    return null;
                }
                ImageInfo info = new ImageInfo();
                if (!allImageInfo.TryGetValue(0, out info))
                {
                    return null;
                }
                return info.Bitmap;
            }
            set
            {
                // The setter stores the bytes at index 0, stamped with the local current time.
                DateTime now = DateTime.Now;
                this.SetPhotoImage(0, now, value);
            }
        }

        /// <summary>
        /// Clones obj by serializing it with nObjectDataMask and loading the bytes into a new
        /// object. It returns null when there is nothing to save, when allocation fails or when the
        /// second save fails.
        /// </summary>
        public static UiNameObject CreateObject(UiNameObject obj, UiObjectSaveMode nObjectDataMask)
        {
            IntPtr pObjectData = new IntPtr();
            int pnObjectDataLength = 0;
            // With a zero pointer, this call serves as a size query that writes the needed length
            // into pnObjectDataLength. A length of 0 ends the copy with null.
            obj.SaveData(pObjectData, ref pnObjectDataLength, nObjectDataMask);
            if (pnObjectDataLength == 0)
            {
                return null;
            }
            try
            {
                // AllocCoTaskMem signals failure with OutOfMemoryException, which is caught here
                // and turned into a null result.
                pObjectData = Marshal.AllocCoTaskMem(pnObjectDataLength);
            }
            catch (OutOfMemoryException)
            {
                return null;
            }
            // The second call fills the buffer; a result of 0 is treated as failure, and the
            // buffer is freed before returning.
            if (obj.SaveData(pObjectData, ref pnObjectDataLength, nObjectDataMask) == 0)
            {
                Marshal.FreeCoTaskMem(pObjectData);
                return null;
            }
            UiNameObject copy = CreateObject(pObjectData, pnObjectDataLength, nObjectDataMask);
            Marshal.FreeCoTaskMem(pObjectData);
            return copy;
        }

        /// <summary>
        /// A null array gives null; otherwise the whole array is loaded from offset 0.
        /// </summary>
        public static UiNameObject CreateObject(byte[] objectData)
        {
            UiNameObject nameObject = null;
            if (objectData != null)
            {
                nameObject = CreateObject(objectData, 0, objectData.Length);
            }
            return nameObject;
        }

        public static UiNameObject CreateObject(byte[] objectData, int offSet, int objectDataLength)
        {
            // Fills in ObjectLoadDataMaskAuto as the load mask.
            return CreateObject(objectData, offSet, objectDataLength, UiObjectSaveMode.ObjectLoadDataMaskAuto);
        }

        /// <summary>
        /// Turns the native integer into a bool, where any nonzero result is true. MarshalAs U1
        /// marshals that bool as one byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsDerivedFrom(UiClassID child, UiClassID parent)
        {
            bool isDerived;
            if (Module1.IsDerivedFrom((uint) child, (uint) parent) != 0)
            {
                isDerived = true;
            }
            else
            {
                isDerived = false;
            }
            return isDerived;
        }

        public static UiClassID GetParentClassID(UiClassID nChildClassID)
        {
            return (UiClassID) Module1.GetParentClassID((uint) nChildClassID);
        }

        /// <summary>
        /// Walks upward one level at a time until the native side returns UnKnow. For a chain C
        /// -&gt; B -&gt; A, GetParentClassIDs(C) returns [B, A], nearest first and without C
        /// itself.
        /// </summary>
        public static List<UiClassID> GetParentClassIDs(UiClassID nChildClassID)
        {
            UiClassID parentClassID;
            List<UiClassID> parentClassIDs = new List<UiClassID>();
            parentClassID = GetParentClassID(nChildClassID);
            while (parentClassID != UiClassID.UnKnow)
            {
                parentClassIDs.Add(parentClassID);
                nChildClassID = parentClassID;
                parentClassID = GetParentClassID(nChildClassID);
            }
            return parentClassIDs;
        }

        /// <summary>
        /// Recurses through each child. For example, if A has children B and C and B has child D,
        /// the result for A is {B, C, D}. The set from GetChildClassID is grown in place and
        /// returned.
        /// </summary>
        public static HashSet<UiClassID> GetAllChildClassID(UiClassID parentClassID)
        {
            HashSet<UiClassID> descendantClassIDs;
            HashSet<UiClassID> childClassIDs = GetChildClassID(parentClassID);
            // This loop enumerates a copy because UnionWith grows childClassIDs inside it. Changing
            // a HashSet while enumerating it throws InvalidOperationException. The result holds
            // every descendant, not only direct children.
            foreach (UiClassID nChildClassID in new List<UiClassID>(childClassIDs))
            {
                descendantClassIDs = GetAllChildClassID(nChildClassID);
                if ((descendantClassIDs != null) && (descendantClassIDs.Count != 0))
                {
                    childClassIDs.UnionWith(descendantClassIDs);
                }
            }
            return childClassIDs;
        }

        /// <summary>
        /// Passes both IDs to the native side as uint and returns its result unchanged.
        /// </summary>
        public static int GetClassGradeGap(UiClassID classID1, UiClassID classID2)
        {
            return Module1.GetClassGradeGap((uint) classID1, (uint) classID2);
        }

        public unsafe UiServerNO ServerNO
        {
            get
            {
                // With no native object, a server number of 0 is returned; the setter sends Value
                // to the native side as uint.
                if (this.m_pObject == null)
                {
                    return new UiServerNO(0);
                }
                return new UiServerNO((int) Module1.CNameObject_GetServerNO(this.m_pObject));
            }
            set
            {
                if (this.m_pObject != null)
                {
                    Module1.CNameObject_SetServerNO(this.m_pObject, (uint) value.Value);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // true comes from Dispose(); false is the finalizer path. Both delete the native
            // object.
            if (disposing)
            {
                this.DisposeNativeObject();
            }
            else
            {
                this.FinalizeNativeObject();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Stops any finalizer from running after the explicit dispose, so the native object is
            // not deleted a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// One stored image: its index, its last time and its raw bytes, laid out sequentially.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ImageInfo
        {
            public int Index;
            public DateTime LastTime;
            public byte[] Bitmap;
        }
    }
}
