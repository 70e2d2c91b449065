/*
 * Fetches a named object for a server connection, preferring the local record cache and falling
 * back to the server. A cached copy is used only when the caller does not force a server read,
 * GetFromServerFirstTime does not claim the class, and the record has been synchronized and its
 * save mode holds every requested mode bit. In that case the object is read from disk under
 * m_getLock. Otherwise UpdateNameObjectCache asks the server, and a non-null result is saved back
 * with the requested mode before the caller's callback runs.
 */
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace SyvoRo.Data
{
    public partial class UiNameObjectInfoManager
    {
        /// <summary>
        /// 取服务器上的命名对象: 缓存中有同步过的(且保存方式包含所需的)就从缓存中取, 否则从服务器取并存入缓存.
        /// </summary>
        /// <typeparam name="T">命名对象的类型, 必须是UiNameObject的派生类.</typeparam>
        /// <param name="communicator">与服务器通讯的Comm对象</param>
        /// <param name="serverNO">服务器分区号</param>
        /// <param name="classId">类型标识</param>
        /// <param name="id">记录标识</param>
        /// <param name="GotNameObjectAction">取到命名对象之后的操作, 取不到时参数为null</param>
        /// <param name="uiObjectSaveMode">取命名对象时使用的掩码</param>
        /// <param name="isGetFromServer">是否不看缓存, 直接从服务器取</param>
        public void GetNameObject<T>(UiServerTcpCommunication communicator, UiServerNO serverNO, UiClassID classId, int id, System.Action<T> GotNameObjectAction, UiObjectSaveMode uiObjectSaveMode = UiObjectSaveMode.Header, bool isGetFromServer = false) where T : UiNameObject
        {
            // Without a connection there is no machine code to key the cache and no server to ask,
            // so the callback receives null at once.
            if (communicator == null)
            {
                if (GotNameObjectAction != null)
                {
                    GotNameObjectAction(null);
                }
                return;
            }

            UiNameObject nameObject = null;
            if (!isGetFromServer && !GetFromServerFirstTime(classId))
            {
                // Looking up the record and reading the object from disk happen together under
                // m_getLock.
                lock (m_getLock)
                {
                    UiNameObjectDataRecord record = GetUiNameObjectDataRecord(communicator, serverNO, classId, id);
                    // The mask test needs every requested bit in the record's save mode. A record
                    // saved with only some of the requested bits fails here and falls through to
                    // the server path.
                    if (record != null && record.HasSynchronizedFromServer && (record.SaveMode & uiObjectSaveMode) == uiObjectSaveMode)
                    {
                        nameObject = GetNameObjectFromDisk(communicator.RemoteStringMachineCode, classId, id, record.SaveMode);
                    }
                }
            }

            if (nameObject != null)
            {
                if (GotNameObjectAction != null)
                {
                    // The cached object is cast to T. An object of another type stored under this
                    // classId would make the cast throw InvalidCastException.
                    GotNameObjectAction((T)nameObject);
                }
                return;
            }

            // Reached when a server read is forced, when the first-time rule applies, or when the
            // cache had no usable object.
            UpdateNameObjectCache<T>(communicator, new UiObjectIdentityWithServerNO(new UiObjectIdentity(classId, id), serverNO), delegate(T gotNameObject)
            {
                if (gotNameObject != null)
                {
                    // Only non-null results are stored, keyed by the remote machine code with the
                    // requested mode. A null result still reaches the callback, so the caller
                    // learns that nothing was found.
                    SaveNameObject(communicator.RemoteStringMachineCode, gotNameObject, uiObjectSaveMode, true);
                }
                if (GotNameObjectAction != null)
                {
                    GotNameObjectAction(gotNameObject);
                }
            }, uiObjectSaveMode);
        }
    }
}
