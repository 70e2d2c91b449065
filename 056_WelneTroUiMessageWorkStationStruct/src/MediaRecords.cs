/*
 * Holds workstation media records: a player's play-log entry, the file transfer states, and a
 * download or upload record for a media file. Apart from the states, they carry values with no
 * behaviour.
 */
using System;
using WelneTro.MessageCommonStruct;
using WelneTro.UiObject;

namespace WelneTro.UiMessageWorkStationStruct
{
    /// <summary>
    /// 媒体播放机的播放日志记录
    /// </summary>
    public class MediaPlayerPlayLogRecord
    {
        public DateTime CreationDate { get; set; }
        public int Operation { get; set; }
        /// <summary>
        /// The player and the file each pair a UiObjectIdentity with a separate UiServerNO, giving
        /// the same parts as UiObjectIdentityWithServerNO.
        /// </summary>
        public UiObjectIdentity MediaPlayerIdentity { get; set; }
        public UiServerNO MediaPlayerServerNO { get; set; }
        public UiObjectIdentity MediaFileIdentity { get; set; }
        public UiServerNO MediaFileServerNO { get; set; }
        public string MeidaFileMD5 { get; set; }
        public string TransactionKey { get; set; }
    }

    /// <summary>
    /// 媒体文件传输状态
    /// </summary>
    public enum MediaFileTransferState
    {
        /// <summary>
        /// The four states have fixed values 0-3.
        /// </summary>
        Waiting = 0,
        Transferring = 1,
        Finished = 2,
        Failed = 3,
    }

    /// <summary>
    /// 媒体文件对象的下载/上传记录
    /// </summary>
    public class MediaFileObjectDownloadUploadRecord
    {
        public int ActionType { get; set; }
        public string FileMD5 { get; set; }
        public UiObjectIdentity FileObjectIdentity { get; set; }
        public long FileObjectSize { get; set; }
        public int Progress { get; set; }
        public string SourceOrDest { get; set; }
        public int Speed { get; set; }
        public int TimeRemain { get; set; }
        public MediaFileTransferState TransferState { get; set; }
        public DateTime FinishDateTime { get; set; }
        public string CacheFileName { get; set; }
    }
}
