// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// UiNameObjectManager, which gets, adds, updates and deletes named objects on the platform server
// through the project's UiServerTcpCommunication (commands 7, 9, 1, 13, 2).
using System;
using System.Collections.Generic;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace VCom.Windows.Common
{
    public class UiNameObjectManager
    {
        static readonly UiNameObjectManager s_Single = new UiNameObjectManager();

        public static UiNameObjectManager Single
        {
            get { return s_Single; }
        }

        /// <summary>Gets one object; the callback gets null when it can't be had.</summary>
        public void GetNameObject(UiServerTcpCommunication communication, int id, UiClassID classId, Action<UiNameObject> callback)
        {
            if (communication == null || !communication.IsOpen)
            {
                Call(callback, null);
                return;
            }
            UiMessageBag bag = new UiMessageBag(7, communication.TopLevelServerNO);
            bag.MessageData.Add(UiObjectSaveMode.ObjectSaveDataMaskAll);
            bag.MessageData.Add(new List<UiObjectIdentity> { new UiObjectIdentity(classId, id) });
            communication.SendMessageBag(bag, (comm, response, request) =>
            {
                UiNameObject nameObject = null;
                if (response != null && ResultCodeEnumJudgeHelper.IsSucceeded(response.Head.ErrorCode) && response.MessageData.Count > 1)
                {
                    List<UiNameObject> objects = response.MessageData[1] as List<UiNameObject>;
                    if (objects != null && objects.Count > 0)
                    {
                        nameObject = objects[0];
                    }
                }
                Call(callback, nameObject);
            });
        }

        /// <summary>Gets an object's children of a class (and classes derived from it); the callback gets null when they can't be had.</summary>
        public void GetChildNameObject(UiServerTcpCommunication communication, UiClassID classId, int id, UiClassID childClassId, Action<List<UiNameObject>> callback)
        {
            if (communication == null || !communication.IsOpen)
            {
                Call(callback, null);
                return;
            }
            UiMessageBag bag = new UiMessageBag(9, communication.TopLevelServerNO);
            bag.MessageData.Add(UiObjectSaveMode.ObjectSaveDataMaskAll);
            bag.MessageData.Add(new UiObjectIdentity(classId, id));
            bag.MessageData.Add(new List<GetSpecialSubObjectsType> { new GetSpecialSubObjectsType { ClassID = childClassId, IsDerivedClass = true } });
            communication.SendMessageBag(bag, (comm, response, request) =>
            {
                List<UiNameObject> objects = null;
                if (response != null && ResultCodeEnumJudgeHelper.IsSucceeded(response.Head.ErrorCode) && response.MessageData.Count > 2)
                {
                    objects = response.MessageData[2] as List<UiNameObject>;
                }
                Call(callback, objects);
            });
        }

        /// <summary>Adds an object under the container.</summary>
        public void AddNameObject(UiServerTcpCommunication communication, UiClassID containerClassId, int containerId, UiNameObject nameObject, Action<ResponseError> callback)
        {
            Add(communication, containerClassId, containerId, nameObject, (error, added) => Call(callback, error));
        }

        /// <summary>Adds an object under the container; the callback also gets the object as the server stored it.</summary>
        internal void Add(UiServerTcpCommunication communication, UiClassID containerClassId, int containerId, UiNameObject nameObject, Action<ResponseError, UiNameObject> callback)
        {
            if (communication == null || !communication.IsOpen || nameObject == null)
            {
                if (callback != null)
                {
                    callback(ResponseError.ErrorCode_ObjectNotExist, null);
                }
                return;
            }
            UiMessageBag bag = new UiMessageBag(1, communication.TopLevelServerNO);
            bag.MessageData.Add(new UiObjectIdentity(containerClassId, containerId));
            bag.MessageData.Add(nameObject);
            communication.SendMessageBag(bag, (comm, response, request) =>
            {
                if (callback != null)
                {
                    UiNameObject added = response != null && response.MessageData.Count > 1 ? response.MessageData[1] as UiNameObject : null;
                    callback(Result(response), added);
                }
            });
        }

        /// <summary>Saves the changed object.</summary>
        public void UpdateNameObject(UiServerTcpCommunication communication, UiNameObject nameObject, Action<ResponseError> callback)
        {
            if (communication == null || !communication.IsOpen || nameObject == null)
            {
                Call(callback, ResponseError.ErrorCode_ObjectNotExist);
                return;
            }
            UiMessageBag bag = new UiMessageBag(13, communication.TopLevelServerNO);
            bag.MessageData.Add(new List<UiNameObject> { nameObject });
            communication.SendMessageBag(bag, (comm, response, request) => Call(callback, Result(response)));
        }

        public void DeleteNameObject(UiServerTcpCommunication communication, UiClassID classId, int id, Action<ResponseError> callback)
        {
            if (communication == null || !communication.IsOpen)
            {
                Call(callback, ResponseError.ErrorCode_ObjectNotExist);
                return;
            }
            UiMessageBag bag = new UiMessageBag(2, communication.TopLevelServerNO);
            bag.MessageData.Add(new UiObjectIdentity(classId, id));
            communication.SendMessageBag(bag, (comm, response, request) => Call(callback, Result(response)));
        }

        /// <summary>The head's error, else the first object's result.</summary>
        static ResponseError Result(UiMessageBag response)
        {
            if (response == null)
            {
                return ResponseError.ErrorCode_UnknownCommand;
            }
            if (ResultCodeEnumJudgeHelper.IsFailed(response.Head.ErrorCode))
            {
                return response.Head.ErrorCode;
            }
            List<OperatingResultsStruct> results = response.MessageData.Count > 0 ? response.MessageData[0] as List<OperatingResultsStruct> : null;
            return results != null && results.Count > 0 ? results[0].OperationResult : ResponseError.ErrorCode_OK;
        }

        static void Call<T>(Action<T> callback, T value)
        {
            if (callback != null)
            {
                callback(value);
            }
        }
    }
}
