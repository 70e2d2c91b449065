// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// BasePopupDialogWithComm (a popup dialog with a server connection) and BaseNameObjectWizardWindow,
// the wizard that creates or edits a named object on the server and says when it changed.
using System;
using System.Windows;
using VCom.Windows.Common;
using WelneTro.Common;
using WelneTro.MessageCommonStruct;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace VCom.Windows
{
    public class BasePopupDialogWithComm : BasePopupDialog
    {
        public UiServerTcpCommunication Communicator { get; set; }

        /// <summary>The server the dialog's objects belong to.</summary>
        public UiServerNO ServerNO { get; set; }
    }

    public class NameObjectChangedEventArgs : EventArgs
    {
        public NameObjectChangedEventArgs(UiNameObject nameObject)
        {
            NameObject = nameObject;
        }

        public UiNameObject NameObject { get; private set; }
    }

    /// <summary>
    /// A wizard over one named object: given an object (or a class and id) it edits it and saves
    /// it on Finish; given a class and no id it creates one and adds it to the container.
    /// </summary>
    public class BaseNameObjectWizardWindow : BaseWizardWindow
    {
        UiClassID m_ContainerClassId;
        int m_ContainerId;

        /// <summary>Edits the displayed object (a tree node's item holds no object: it is fetched by class and id).</summary>
        public BaseNameObjectWizardWindow(UiServerTcpCommunication communicator, UiServerNO serverNO, ItemNameObjectDisplayer nameObject)
            : this(communicator, serverNO, nameObject == null ? UiClassID.UiUnknown : nameObject.ObjectClassId, nameObject == null ? -1 : nameObject.Id)
        {
        }

        /// <summary>Edits the object.</summary>
        public BaseNameObjectWizardWindow(UiServerTcpCommunication communicator, UiServerNO serverNO, UiNameObject nameObject,
            UiClassID containerClassId = UiClassID.UiUnknown, int containerId = -1)
        {
            Communicator = communicator;
            ServerNO = serverNO;
            m_ContainerClassId = containerClassId;
            m_ContainerId = containerId;
            m_initiator = nameObject;
            m_isCreate = nameObject == null || nameObject.Id == -1;
        }

        /// <summary>Creates an object of the class when <paramref name="id"/> is -1, else edits that object.</summary>
        public BaseNameObjectWizardWindow(UiServerTcpCommunication communicator, UiServerNO serverNO, UiClassID classId, int id = -1,
            UiClassID containerClassId = UiClassID.UiUnknown, int containerId = -1)
        {
            Communicator = communicator;
            ServerNO = serverNO;
            m_ContainerClassId = containerClassId;
            m_ContainerId = containerId;
            m_isCreate = id == -1;
            if (m_isCreate)
            {
                m_initiator = UiNameObject.CreateObject(classId);
            }
            else
            {
                UiNameObjectManager.Single.GetNameObject(communicator, id, classId, obj => Dispatcher.BeginInvoke(new Action(() =>
                {
                    m_initiator = obj;
                    ReEnterPage();
                })));
            }
        }

        public UiServerTcpCommunication Communicator { get; set; }

        public UiServerNO ServerNO { get; private set; }

        /// <summary>Raised on the UI thread once the object has been added or saved.</summary>
        public event EventHandler<NameObjectChangedEventArgs> NameObjectChanged;

        /// <summary>Called after a new object was added; the wizard closes with OK when <paramref name="action"/> gets true.</summary>
        public virtual void NameObjectAdded(UiNameObject nameObject, Action<bool> action)
        {
            if (action != null)
            {
                action(true);
            }
        }

        /// <summary>Adds or saves the object, raises NameObjectChanged, then (for a new one) calls NameObjectAdded.</summary>
        public override void Finished(Action<bool> action)
        {
            UiNameObject nameObject = m_initiator as UiNameObject;
            if (nameObject == null)
            {
                action(false);
                return;
            }
            if (m_isCreate)
            {
                UiNameObjectManager.Single.Add(Communicator, m_ContainerClassId, m_ContainerId, nameObject, (ResponseError error, UiNameObject added) =>
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (ResultCodeEnumJudgeHelper.IsFailed(error))
                        {
                            UiMessageBox.ShowDialog(error.ToString());
                            action(false);
                            return;
                        }
                        UiNameObject result = added ?? nameObject;
                        OnNameObjectChanged(result);
                        NameObjectAdded(result, action);
                    })));
            }
            else
            {
                UiNameObjectManager.Single.UpdateNameObject(Communicator, nameObject, error =>
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (ResultCodeEnumJudgeHelper.IsFailed(error))
                        {
                            UiMessageBox.ShowDialog(error.ToString());
                            action(false);
                            return;
                        }
                        OnNameObjectChanged(nameObject);
                        action(true);
                    })));
            }
        }

        void OnNameObjectChanged(UiNameObject nameObject)
        {
            EventHandler<NameObjectChangedEventArgs> handler = NameObjectChanged;
            if (handler != null)
            {
                handler(this, new NameObjectChangedEventArgs(nameObject));
            }
        }
    }
}
