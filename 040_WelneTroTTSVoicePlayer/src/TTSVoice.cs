/*
 * A lazily created, process-wide wrapper around a speech synthesizer. The constructor tries to
 * create a SpeechSynthesizer on the default audio device and keeps null on any failure. Speak,
 * SetTTSParameters and GetLanguageList each test for that null: speaking then only logs, setting
 * parameters returns false, and the voice list comes back empty.
 */
using System;
using System.Collections.Generic;
using System.Speech.Synthesis;

namespace WelneTro.TTSVoicePlayer
{
    /// <summary>
    /// 语音合成: 系统的 SpeechSynthesizer (System.Speech, 只在 Windows 上发音; 别处没有引擎, 放音只记日志)
    /// </summary>
    public class TTSVoice
    {
        private static readonly object s_SingleLock = new object();
        private static TTSVoice s_Single;

        private readonly SpeechSynthesizer m_Synthesizer;

        private TTSVoice()
        {
            try
            {
                m_Synthesizer = new SpeechSynthesizer();
                m_Synthesizer.SetOutputToDefaultAudioDevice();
            }
            catch (Exception ex)
            {
                // A null field is the signal the other members test; the exception is logged and
                // not rethrown.
                m_Synthesizer = null;
                TestHelper.OutputMsg("TTS引擎不可用，原因：" + ex.Message, true);
            }
        }

        public static TTSVoice Single
        {
            get
            {
                // The lock makes concurrent first callers share one instance. The read after the
                // lock sees the field that was set inside it.
                lock (s_SingleLock)
                {
                    if (s_Single == null)
                    {
                        s_Single = new TTSVoice();
                    }
                }
                return s_Single;
            }
        }

        /// <summary>
        /// 同步放音, 读完才返回
        /// </summary>
        public void Speak(string content)
        {
            if (m_Synthesizer == null)
            {
                TestHelper.OutputMsg("TTS引擎不可用，未播放：" + content, true);
                return;
            }
            m_Synthesizer.Speak(content);
        }

        /// <summary>
        /// 选用第 languageIndex 个已安装语音, 语速 -10 到 10
        /// </summary>
        public bool SetTTSParameters(int languageIndex, int rate)
        {
            if (m_Synthesizer == null)
            {
                return false;
            }
            try
            {
                var voices = m_Synthesizer.GetInstalledVoices();
                // An out-of-range index, for example 3 when two voices are installed, returns
                // false without changing either the voice or the rate.
                if (languageIndex < 0 || languageIndex >= voices.Count)
                {
                    return false;
                }
                m_Synthesizer.SelectVoice(voices[languageIndex].VoiceInfo.Name);
                // The rate is clamped to the synthesizer's range: 15 becomes 10, and -12 becomes
                // -10.
                m_Synthesizer.Rate = Math.Max(-10, Math.Min(10, rate));
                return true;
            }
            catch (Exception ex)
            {
                TestHelper.OutputMsg("设置TTS参数出错，原因：" + ex.Message, true);
                return false;
            }
        }

        /// <summary>
        /// 已安装语音的名称, 顺序即 SetTTSParameters 的索引
        /// </summary>
        public List<string> GetLanguageList()
        {
            List<string> list = new List<string>();
            if (m_Synthesizer != null)
            {
                // Names are listed in the order GetInstalledVoices returns them, which is the
                // order SetTTSParameters indexes.
                foreach (InstalledVoice voice in m_Synthesizer.GetInstalledVoices())
                {
                    list.Add(voice.VoiceInfo.Name);
                }
            }
            return list;
        }
    }
}
