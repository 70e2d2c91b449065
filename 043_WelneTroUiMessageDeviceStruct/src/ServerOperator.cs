using System;
using WelneTro.UiObject;

namespace WelneTro.UiMessageDeviceStruct {
    /// <summary>
    /// 服务端上线的操作人记录
    /// </summary>
    public struct ServerOperator {
        public int ServerIndex;
        /// <summary>
        /// 工作地点类型
        /// </summary>
        public int WorkStationType;
        /// <summary>
        /// ip
        /// </summary>
        public string Ip ;
        /// <summary>
        /// 登陆状态
        /// </summary>
        public int IsLogin ;
        /// <summary>
        /// 操作人编号
        /// </summary>
        public int OperatorID;
        /// <summary>
        /// 操作人
        /// </summary>
        public UiNameObject Operator;
        /// <summary>
        /// 登陆时间
        /// </summary>
        public DateTime dtLoginTime;
    }
}
