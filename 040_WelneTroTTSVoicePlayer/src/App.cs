using System;
using WelneTro.BaseProcessIsolationManage;

namespace WelneTro.TTSVoicePlayer
{
    /// <summary>
    /// TTS放音进程 WelneTro.TTSVoicePlayer.exe, 参数 "端口 闲置关闭秒数 是否随机端口" (由 TTSVoiceManager 启动)
    /// </summary>
    public class App : BaseProcessApplication
    {
        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.Run();
        }

        public override BaseProcessMessageManage InitProcessMessage()
        {
            return new TTSVoiceProcessMessageManager();
        }
    }
}
