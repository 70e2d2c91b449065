/*
 * Builds lookup tables that map point types, directions, display formats, data conversion orders,
 * field types and yes/no flags to display text, once per instance. The constructor fills every
 * public dictionary through the Get methods. Three of those methods walk an enum's values and take
 * each label from a private table declared below, so those tables must hold a key for every enum
 * member.
 */
using System.Collections.Generic;
using VCom.Windows.Common;
using SyvoRo.DevicePointConverterLib;
using System;

namespace WelneTro.GenerateConf
{
    public class InitialEnums
    {

        /// <summary>
        /// Shared instance, created when the class is first used; the public constructor still
        /// allows separate copies, each building its own dictionaries.
        /// </summary>
        public static InitialEnums Instance = new InitialEnums();
        public Dictionary<int,string> PointTypeValues;
        public Dictionary<int, string> DirectionValues;
        public Dictionary<DataConversionType, string> ReverseValues;
        public Dictionary<string, string> TypeValues;
        public Dictionary<int, string> DisplayTypeValues;
        public Dictionary<bool, string> IsWriteProtectionValues;
        public Dictionary<bool, string> IsAutoUploadValues;
        public Dictionary<bool, string> IsSupportHideValues;

        /// <summary>
        /// Instance field initializers, including the three label tables, run before this body, so
        /// the lookups inside the Get methods find those tables filled. Each Get method fills its
        /// dictionary only while it is null, so a repeated call leaves the first result in place.
        /// </summary>
        public InitialEnums()
        { 
            GetPointTypeValues();
            GetDirectionValues();
            GetReverseValues();
            GetTypeValues();
            GetDisplayTypeValues();
            GetIsWriteProtection();
            GetIsAutoUploadValues();
            GetIsSupportHideValues();
        }

        /// <summary>
        /// Label source for GetPointTypeValues, keyed by the int value of each PointType member; a
        /// member missing here makes the constructor throw KeyNotFoundException, which for Instance
        /// surfaces as a TypeInitializationException.
        /// </summary>
        Dictionary<int, string> PointTypeValuesLanguage = new Dictionary<int, string>()
        {
                { (int)PointType.开关量点," 开关量点"},
                {(int)PointType.模拟量点," 模拟量点"},
                {(int)PointType.数值量点," 数值量点"},
                {(int)PointType.浮点量点," 浮点量点"},
                {(int)PointType.时间量点," 时间量点"},
                {(int)PointType.状态量点," 状态量点"},
                {(int)PointType.字符量点," 字符量点"},
                {(int)PointType.二进制量点," 二进制量点"},
                {(int)PointType.卡号点," 卡号点"}
        };

        /// <summary>
        /// Only keys that match a Direction member are copied out; the 0 entry is used only if
        /// Direction has a member with that value.
        /// </summary>
        Dictionary<int, string> DirectionValuesLanguage = new Dictionary<int, string>()
        {
                { 0," 未输出"},
                {(int)Direction.输出," 输出"}
        };

        /// <summary>
        /// Looked up by the int value of each DevicePointDisplayFormat member, so a member outside
        /// keys 0 to 4 would throw during construction.
        /// </summary>
        Dictionary<int, string> DisplayTypeValuesLanguage = new Dictionary<int, string>()
        {
                { 0," 默认"},
                { 1," IP"},
                {2," 型号"},
                {3," 版本"},
                { 4," 波特率"}
         };

        private void GetPointTypeValues()
        {
            if (PointTypeValues == null)
            {
                PointTypeValues = new Dictionary<int, string>();
                foreach (var item in Enum.GetValues(typeof(PointType)))
                {
                    // The cast unboxes the enum value, which succeeds only while PointType's
                    // underlying type is int.
                    PointTypeValues[(int)item] = PointTypeValuesLanguage[(int)item];
                }
            }
        }

        private void GetDirectionValues()
        {
            if (DirectionValues == null)
            {
                DirectionValues = new Dictionary<int, string>();
                foreach (var item in Enum.GetValues(typeof(Direction)))
                {
                    DirectionValues[(int)item] = DirectionValuesLanguage[(int)item];
                }
            }
        }

        private void GetReverseValues()
        {
            if (ReverseValues == null)
            {
                ReverseValues = new Dictionary<DataConversionType, string>();
                // Only these four DataConversionType members get an entry; indexing ReverseValues
                // with any other member throws KeyNotFoundException.
                ReverseValues[DataConversionType.低位寄存器在前] = "低位寄存器在前";
                ReverseValues[DataConversionType.高位寄存器在前] = "高位寄存器在前";
                ReverseValues[DataConversionType.低位字节在前] = "低位字节在前";
                ReverseValues[DataConversionType.高位字节在前] = "高位字节在前";
            }
        }

        private void GetIsWriteProtection()
        {
            if (IsWriteProtectionValues == null)
            {
                IsWriteProtectionValues = new Dictionary<bool, string>();
                // The three yes/no dictionaries all use this same false/true text.
                IsWriteProtectionValues[false] = "否";
                IsWriteProtectionValues[true] = "是";
            }
        }

        private void GetTypeValues()
        {
            if (TypeValues == null)
            {
                TypeValues = new Dictionary<string, string>();
                foreach (var item in Enum.GetValues(typeof(FieldType)))
                {
                    // Key and value are both the member name, so this table lists the FieldType
                    // names with no separate display text.
                    TypeValues[item.ToString()] = item.ToString();
                }
            }
        }

        private void GetIsAutoUploadValues()
        {
            if (IsAutoUploadValues == null)
            {
                IsAutoUploadValues = new Dictionary<bool, string>();
                IsAutoUploadValues[false] = "否";
                IsAutoUploadValues[true] = "是";
            }
        }

        private void GetIsSupportHideValues()
        {
            if (IsSupportHideValues == null)
            {
                IsSupportHideValues = new Dictionary<bool, string>();
                IsSupportHideValues[false] = "否";
                IsSupportHideValues[true] = "是";
            }
        }

        private void GetDisplayTypeValues()
        {
            if (DisplayTypeValues == null)
            {
                DisplayTypeValues = new Dictionary<int, string>();
                foreach (var item in Enum.GetValues(typeof(DevicePointDisplayFormat)))
                {
                    DisplayTypeValues[(int)item] = DisplayTypeValuesLanguage[(int)item];
                }
            }
        }


    }
}
