/*
 * Defines the result codes carried in a message header, extension helpers that test them, and the
 * COM VARIANT type codes. IsFailed is the negation of IsSucceeded, and the int overloads cast to
 * ResponseError first. Every check therefore ends in one comparison with ErrorCode_OK.
 */
namespace WelneTro.MessageCommonStruct
{
    /// <summary>
    /// 消息头中的错误码, 0 表示成功
    /// </summary>
    public enum ResponseError
    {
        ErrorCode_OK = 0,
        /// <summary>
        /// NoError, None and OK share value 0, so they compare equal to ErrorCode_OK. Enum.ToString
        /// on a zero value may return any of the four names.
        /// </summary>
        NoError = ErrorCode_OK,
        None = ErrorCode_OK,
        OK = ErrorCode_OK,
        /// <summary>
        /// 用户名或密码错误
        /// </summary>
        ErrorCode_LoginFailed = 1,
        /// <summary>
        /// 对象不存在
        /// </summary>
        ErrorCode_ObjectNotExist = 2,
        /// <summary>
        /// 服务器不支持该命令
        /// </summary>
        ErrorCode_UnknownCommand = 3,
    }

    /// <summary>
    /// 判断结果码是否成功
    /// </summary>
    public static class ResultCodeEnumJudgeHelper
    {
        /// <summary>
        /// Only 0 counts as success. Every other value counts as failure, including one with no
        /// named member.
        /// </summary>
        public static bool IsSucceeded(this ResponseError errorCode)
        {
            return errorCode == ResponseError.ErrorCode_OK;
        }

        public static bool IsFailed(this ResponseError errorCode)
        {
            return !IsSucceeded(errorCode);
        }

        /// <summary>
        /// The int is cast without a range check: 7 or -1 gives false here and true from IsFailed.
        /// </summary>
        public static bool IsSucceeded(int errorCode)
        {
            return IsSucceeded((ResponseError)errorCode);
        }

        public static bool IsFailed(int errorCode)
        {
            return IsFailed((ResponseError)errorCode);
        }
    }

    /// <summary>
    /// VARIANT 的类型码 (与 COM 的 VARENUM 相同)
    /// </summary>
    [System.Flags]
    public enum VARENUM
    {
        VT_EMPTY = 0,
        VT_NULL = 1,
        VT_I2 = 2,
        VT_I4 = 3,
        VT_R4 = 4,
        VT_R8 = 5,
        VT_CY = 6,
        VT_DATE = 7,
        VT_BSTR = 8,
        VT_DISPATCH = 9,
        VT_ERROR = 10,
        VT_BOOL = 11,
        VT_VARIANT = 12,
        VT_UNKNOWN = 13,
        VT_DECIMAL = 14,
        VT_I1 = 16,
        VT_UI1 = 17,
        VT_UI2 = 18,
        VT_UI4 = 19,
        VT_I8 = 20,
        VT_UI8 = 21,
        VT_INT = 22,
        VT_UINT = 23,
        VT_VOID = 24,
        VT_HRESULT = 25,
        VT_PTR = 26,
        VT_SAFEARRAY = 27,
        VT_CARRAY = 28,
        VT_USERDEFINED = 29,
        VT_LPSTR = 30,
        VT_LPWSTR = 31,
        VT_RECORD = 36,
        VT_INT_PTR = 37,
        VT_UINT_PTR = 38,
        VT_FILETIME = 64,
        VT_BLOB = 65,
        VT_STREAM = 66,
        VT_STORAGE = 67,
        VT_STREAMED_OBJECT = 68,
        VT_STORED_OBJECT = 69,
        VT_BLOB_OBJECT = 70,
        VT_CF = 71,
        VT_CLSID = 72,
        VT_VERSIONED_STREAM = 73,
        VT_BSTR_BLOB = 0xfff,
        /// <summary>
        /// VT_VECTOR, VT_ARRAY and VT_BYREF are modifier bits that are ORed onto a base type, so
        /// VT_ARRAY | VT_I4 gives 0x2003.
        /// </summary>
        VT_VECTOR = 0x1000,
        VT_ARRAY = 0x2000,
        VT_BYREF = 0x4000,
        VT_RESERVED = 0x8000,
        VT_ILLEGAL = 0xffff,
    }
}
