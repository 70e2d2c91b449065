/*
 * Declares a callback type that receives a server TCP communicator and a message bag.
 */
namespace WelneTro.Alarm.AlarmEventsList.WizarUserControl
{
    using WelneTro.UiMessage;

    public delegate void MessageBagHandler(UiServerTcpCommunication communicator, UiMessageBag messageBag);
}
