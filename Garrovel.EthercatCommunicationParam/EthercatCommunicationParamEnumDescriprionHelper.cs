/*
 * Maps CompareTypeEnum values to localized display text, and checks whether a given text is the
 * localized text of a given value. Both methods translate the same three keys, so a string
 * produced by the first method matches in the second when the same language is active.
 */
using Garrovel.EthercatCommunicationParam.ViewModels;
using Garrovel.TranslatorLibrary;
using System;

namespace Garrovel.EthercatCommunicationParam
{
    /// <summary>
    /// 枚举描述转换
    /// </summary>
    internal static class EthercatCommunicationParamEnumDescriprionHelper
    {
        /// <summary>
        /// 获取比较,枚举描述
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string GetCompareTypeEnumDescription(object e)
        {
            // Any object that is not a CompareTypeEnum, including null, yields an empty string
            // rather than throwing.
            if (!(e is CompareTypeEnum))
            { return string.Empty; }

            CompareTypeEnum compareType = (CompareTypeEnum)e;
            string description = string.Empty;
                // A value outside the three named members matches no case, so the empty string is
                // returned.
                switch (compareType)
                {
                case CompareTypeEnum.CurrentFactory:
                    description = Translator.Translate("CompareTypeEnum_CurrentFactory");
                    break;
                case CompareTypeEnum.CurrentVaule:
                    description = Translator.Translate("CompareTypeEnum_CurrentVaule");
                    break;
                case CompareTypeEnum.ParameterFile:
                    description = Translator.Translate("CompareTypeEnum_ParameterFile");
                    break;
                
            }
            return description;
            
        }

        /// <summary>
        /// 根据描述获取枚举
        /// </summary>
        /// <param name="e"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public static Boolean GetCompareTypeEnumByDescription(object e, string description)
        {

            // Input that is not a CompareTypeEnum, including null, is reported as no match.
            if (!(e is CompareTypeEnum))
            { return false; }
            Boolean result = false;
            // Only the given member's key is translated and compared, using ordinal,
            // case-sensitive string equality. For example, with e = ParameterFile the result is
            // true only when description equals the translation of CompareTypeEnum_ParameterFile.
            switch ((CompareTypeEnum)e)
            {
                case CompareTypeEnum.CurrentFactory:
                    result = description == Translator.Translate("CompareTypeEnum_CurrentFactory");
                    break;
                case CompareTypeEnum.CurrentVaule:
                    result=description == Translator.Translate("CompareTypeEnum_CurrentVaule");
                    break;
                case CompareTypeEnum.ParameterFile:
                    result=description == Translator.Translate("CompareTypeEnum_ParameterFile");
                    break;
                            }

            return result ;
        }
    }
}
