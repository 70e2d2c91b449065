using System;
using WelneTro.UiMessage;
using WelneTro.UiObject;

namespace Protocol.Tests
{
    static class ProtocolSetup
    {
        static ProtocolSetup()
        {
            UiAccessInitClass.InitDllAllClass();
            UiDeviceInitClass.InitDllAllClass();
            UiMessageBag.ApplicationPath = AppContext.BaseDirectory;
            SerializerManager.Manager = new SerializerManager();
        }

        /// <summary>
        /// Touching this runs the one-time setup: object classes and the serializers listed in
        /// Config/UiMessageConfig.xml.
        /// </summary>
        public static SerializerManager Manager
        {
            get { return SerializerManager.Manager; }
        }
    }
}
