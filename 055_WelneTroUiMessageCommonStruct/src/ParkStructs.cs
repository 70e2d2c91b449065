/*
 * Plain data holders for parking: car and person authorizations with validity periods, group
 * authorizations, cars in the park, month-card payments, capture result files and log-write
 * requests. None of them has behaviour; they only carry values.
 */
using System;
using System.Collections.Generic;
using WelneTro.UiObject;

namespace WelneTro.UiMessageCommonStruct
{
    /// <summary>
    /// 车辆授权
    /// </summary>
    public class CarAuthorize
    {
        public int CarID { get; set; }
        public int UserType { get; set; }
        public bool bHasFixCarPort { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int AuthorizeType { get; set; }
        public int SchemeTable { get; set; }
    }

    /// <summary>
    /// 车辆组授权
    /// </summary>
    public class CarGroupAuthorize
    {
        /// <summary>
        /// A group authorization carries only the group ID and the scheme table, with no user type
        /// or validity period.
        /// </summary>
        public int CarGroupId { get; set; }
        public int SchemeTable { get; set; }
    }

    /// <summary>
    /// 人员进场授权
    /// </summary>
    public class PersonInParkAuthorize
    {
        /// <summary>
        /// Has the same fields as CarAuthorize, but the subject is a person ID instead of a car ID.
        /// </summary>
        public int PersonID { get; set; }
        public int UserType { get; set; }
        public bool bHasFixCarPort { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int AuthorizeType { get; set; }
        public int SchemeTable { get; set; }
    }

    /// <summary>
    /// 持卡人组进场授权
    /// </summary>
    public class CardHolderGroupInParkAuthorize
    {
        public int CardHolderGroupID { get; set; }
        public int SchemeTable { get; set; }
    }

    /// <summary>
    /// 场内车辆
    /// </summary>
    public class CarInParkStruct
    {
        public int CarID { get; set; }
        public int PersonID { get; set; }
        public DateTime DtTime { get; set; }
        public List<ulong> ListCarOwner { get; set; }
    }

    /// <summary>
    /// 月卡缴费信息
    /// </summary>
    public class CarMonthCardPaymentInfoObject
    {
        public int MonthParkChargeID { get; set; }
        /// <summary>
        /// Decimal keeps base-10 money amounts exact.
        /// </summary>
        public decimal Amount { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// 抓拍结果文件
    /// </summary>
    public class CaptureResult
    {
        public uint FileLength { get; set; }
        public string StrMD5 { get; set; }
        public string StrPath { get; set; }
    }

    /// <summary>
    /// 写日志请求
    /// </summary>
    public class WriteLogStruct
    {
        public string LogStr { get; set; }
        public int LogType { get; set; }
        /// <summary>
        /// Names the object by class ID, ID and server number, the same three parts as
        /// UiObjectIdentityWithServerNO.
        /// </summary>
        public UiClassID ObjectClassID { get; set; }
        public int ObjectID { get; set; }
        public UiServerNO ObjectServerNO { get; set; }
    }
}
