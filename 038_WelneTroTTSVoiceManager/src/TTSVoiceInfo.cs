using System;
namespace WelneTro.TTSVoiceManager
{
    /// <summary>
    /// TTS放音对象
    /// </summary>
    public class TTSVoiceInfo
    {
        /// <summary>
        /// TTS放音对象
        /// </summary>
        public TTSVoiceInfo()
        {
            // Defaults give an empty key and content and PlayCount 0, so an unset info is rejected
            // by Speak for its empty content.
            this.Key = "";
            this.Level = 0;
            this.Content = "";
            this.PlayCount = 0;
            this.PlayEndAction = null;
        }
        #region 属性
        /// <summary>
        /// 索引
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 优先级
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 放音内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 播放次数
        /// </summary>
        public int PlayCount { get; set; }
        /// <summary>
        /// 播放结束
        /// </summary>
        public Action<string> PlayEndAction { get; set; }
        #endregion
    }
}
