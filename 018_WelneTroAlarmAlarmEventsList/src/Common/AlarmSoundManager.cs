/*
 * Starts and stops the sound of one alarm through one of two players, the TTS voice manager or
 * SoundManage, both keyed by a string made from the server's top-level node id and the alarm id.
 * Play asks AlarmShowManager for the alarm's settings by the server's machine code, then queues
 * either spoken text or a sound file. Stop builds the same key and removes it from both players,
 * so it needs no record of which player took the alarm. The spoken text is built from tree nodes
 * found through the global server manager.
 */
using System.IO;
using WelneTro.Tree;
using WelneTro.TTSVoiceManager;
using WelneTro.UiMessage;
using WelneTro.UiObject;
using WelneTro.Utility.SoundManage;

namespace WelneTro.Alarm.AlarmEventsList.Common
{
    /// <summary>
    /// Plays the sound of an alarm as its show settings (AlarmShowManager) say: the sound file, or
    /// the alarm spoken by the TTS player, PlayCount times; Stop ends it when the alarm is handled.
    /// </summary>
    public class AlarmSoundManager
    {
        /// <summary>
        /// The one shared instance; the private constructor keeps callers from creating another.
        /// </summary>
        public static readonly AlarmSoundManager s_Single = new AlarmSoundManager();

        private AlarmSoundManager()
        {
        }

        private static string GetKey(UiServerTcpCommunication communication, ulong alarmId)
        {
            // For example, top-level node 3 and alarm 42 give "3_42". Play and Stop must build the
            // same key, so a null communication gives "0_42"; Play never reaches this with null,
            // but Stop can.
            return (communication != null ? communication.TopLevelServerNodeID : 0) + "_" + alarmId;
        }

        public void Play(UiServerTcpCommunication communication, UiAlarm alarm)
        {
            if (communication == null || alarm == null)
            {
                return;
            }
            CustomTypeInfo info = AlarmShowManager.s_Single.GetCurrentAlarmFilterWayInfo(communication.RemoteStringMachineCode, alarm);
            // No settings, or settings that turn display off, mean no sound at all.
            if (info == null || !info.IsShow)
            {
                return;
            }
            string key = GetKey(communication, alarm.ID);
            // The TTS branch passes the alarm level on to the speaker, while the file branch below
            // always uses NormalLevel. A missing or empty sound file plays nothing.
            if (info.PlayType == SoundPlayType.TTSPlay)
            {
                TTSVoiceInfo voice = new TTSVoiceInfo();
                voice.Key = key;
                voice.Level = alarm.Level;
                voice.PlayCount = info.PlayCount;
                voice.Content = GetSpeakText(communication, alarm, info.SoundFormat);
                WelneTro.TTSVoiceManager.TTSVoiceManager.Single.Speak(voice);
            }
            else if (!string.IsNullOrEmpty(info.SoundFile) && File.Exists(info.SoundFile))
            {
                SoundManage.GetInstance().AddSound(key, info.SoundFile, SoundLevel.NormalLevel, info.PlayCount, null);
            }
        }

        public void Stop(UiServerTcpCommunication communication, ulong alarmId)
        {
            string key = GetKey(communication, alarmId);
            SoundManage.GetInstance().Remove(key);
            WelneTro.TTSVoiceManager.TTSVoiceManager.Single.DeleteSpeak(key);
        }

        /// <summary>
        /// The alarm's description, after the name of its source, device or area as the format says.
        /// </summary>
        private static string GetSpeakText(UiServerTcpCommunication communication, UiAlarm alarm, AlarmSoundFormat format)
        {
            // Without a global server manager there is no tree to look names up in, so only the
            // description is spoken.
            if (format == AlarmSoundFormat.OnlyDesc || SyvoRo.Data.ServerManager.GlobalServerManager == null)
            {
                return alarm.Desc;
            }
            UiTreeData treeData = SyvoRo.Data.ServerManager.GlobalServerManager.TreeData;
            int serverNodeId = communication.TopLevelServerNodeID;
            UiTreeDataNode source = treeData.GetNode(serverNodeId, (UiClassID)alarm.AlarmSourceClass, alarm.AlarmSource);
            UiTreeDataNode device = treeData.GetDeviceNode(serverNodeId, alarm.nDeviceID);
            // The area is found from the device node if there is one, otherwise from the source
            // node, by walking up parents to the first node whose class derives from Area; it
            // stays null if no such ancestor exists.
            UiTreeDataNode area = device ?? source;
            while (area != null && !UiNameObject.IsDerivedFrom(area.ObjectInfo.ObjectClassId, UiClassID.Area))
            {
                area = area.ParentNode;
            }
            string text = string.Empty;
            switch (format)
            {
                case AlarmSoundFormat.AlarmSourceAndDesc:
                    text = NameOf(source);
                    break;
                case AlarmSoundFormat.AlarmDeviceAndDesc:
                    text = NameOf(device);
                    break;
                case AlarmSoundFormat.AlarmAreaAndDesc:
                    text = NameOf(area);
                    break;
                case AlarmSoundFormat.AlarmAreaAndDeviceAndDesc:
                    // Trim drops the space when a name is missing: no area and device "Pump 2"
                    // give "Pump 2".
                    text = (NameOf(area) + " " + NameOf(device)).Trim();
                    break;
            }
            // For example, source "Door 1" and description "Forced open" give "Door 1 Forced
            // open". A format not in the switch, or a name that is not found, leaves only the
            // description.
            return (text + " " + alarm.Desc).Trim();
        }

        private static string NameOf(UiTreeDataNode node)
        {
            return node != null ? node.ObjectInfo.FullName : string.Empty;
        }
    }
}
