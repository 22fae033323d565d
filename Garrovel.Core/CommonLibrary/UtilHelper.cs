using System;
using System.Globalization;
using Garrovel.ConfigData;

namespace Garrovel.CommonLibrary
{
    public static class UtilHelper
    {
        /// <summary>
        /// A user sees what needs his level or a lower one.
        /// </summary>
        public static bool HasPrivilege(UserType userType, PrivilegeType privilegeType)
        {
            return (int)userType >= (int)privilegeType;
        }

        /// <summary>
        /// A raw value shown with the precision's decimals: precision 2 turns 1234 into "12.34".
        /// </summary>
        public static string ConvertMinMaxToDecimal(int precision, double value)
        {
            return (value / Math.Pow(10, precision)).ToString("F" + precision, CultureInfo.InvariantCulture);
        }

        public static bool IsMatchedDevice(string electronicTag1, string electronicTag2)
        {
            return !string.IsNullOrEmpty(electronicTag1) && string.Equals(electronicTag1, electronicTag2, StringComparison.OrdinalIgnoreCase);
        }
    }
}
