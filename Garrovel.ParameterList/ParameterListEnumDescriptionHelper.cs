/*
 * Turns the CompareTypeEnum and ParameterListEnum values into translated display texts, and checks
 * a display text against a given value. The Get...Description methods map a value to its
 * translation, and the ...ByDescription methods compare a text with that same translation. Both
 * pairs use the same translation keys, so a text made by one method is accepted by the matching
 * check.
 */
using System;
using Garrovel.ParameterList.Model;
using Garrovel.TranslatorLibrary;

namespace Garrovel.ParameterList
{
    internal static class ParameterListEnumDescriptionHelper
    {
        /// <summary>
        /// Returns the translated text for a CompareTypeEnum value, e.g.
        /// CompareTypeEnum.ParameterFile gives
        /// Translator.Translate("CompareTypeEnum_ParameterFile").
        /// </summary>
        public static string GetCompareTypeEnumDescription(Object e)
        {
            // Boxed values of any other type, including null, give an empty string instead of
            // failing the cast.
            if (!(e is CompareTypeEnum))
            {
                return string.Empty;
            }
            CompareTypeEnum compareType = (CompareTypeEnum)e;
            string des = string.Empty;
            switch (compareType)
            {
                case CompareTypeEnum.CurrentFactory:
                    des = Translator.Translate("CompareTypeEnum_CurrentFactory");
                    break;
                case CompareTypeEnum.CurrentValue:
                    des = Translator.Translate("CompareTypeEnum_CurrentVaule");
                    break;
                case CompareTypeEnum.ParameterFile:
                    des = Translator.Translate("CompareTypeEnum_ParameterFile");
                    break;
                // A numeric value with no case here also yields an empty string.
                default: break;
            }
            return des;
        }
        /// <summary>
        /// Returns true only when description equals the translation for the given value; anything
        /// other than a CompareTypeEnum, or a value with no case, gives false.
        /// </summary>
        public static bool GetCompareTypeEnumByDescription(Object e, string description)
        {
            if (!(e is CompareTypeEnum))
            {
                return false;
            }
            bool isCorrect = false;
            switch ((CompareTypeEnum)e)
            {
                case CompareTypeEnum.CurrentFactory:
                    // The text is translated again on each call, so the check uses the current
                    // translation rather than a cached one.
                    isCorrect = description == Translator.Translate("CompareTypeEnum_CurrentFactory");
                    break;
                case CompareTypeEnum.CurrentValue:
                    isCorrect = description == Translator.Translate("CompareTypeEnum_CurrentVaule");
                    break;
                case CompareTypeEnum.ParameterFile:
                    isCorrect = description == Translator.Translate("CompareTypeEnum_ParameterFile");
                    break;
                default: break;
            }
            return isCorrect;
        }
        /// <summary>
        /// Same mapping as GetCompareTypeEnumDescription, but for the four ParameterListEnum
        /// values; a non-ParameterListEnum argument or an unmatched value gives an empty string.
        /// </summary>
        public static string GetParameterListEnumDescription(Object e)
        {
            if (!(e is ParameterListEnum))
            {
                return string.Empty;
            }
            ParameterListEnum parameterListType = (ParameterListEnum)e;
            string des = string.Empty;
            switch (parameterListType)
            {
                case ParameterListEnum.System:
                    des = Translator.Translate("ParameterListEnum_System");
                    break;
                case ParameterListEnum.Custom:
                    des = Translator.Translate("ParameterListEnum_Custom");
                    break;
                case ParameterListEnum.DifFactory:
                    des = Translator.Translate("ParameterListEnum_DifFactory");
                    break;
                case ParameterListEnum.Modify:
                    des = Translator.Translate("ParameterListEnum_Modify");
                    break;
                default: break;
            }
            return des;
        }
        /// <summary>
        /// Checks whether description is the display text of the given list type, e.g.
        /// (ParameterListEnum.Custom, Translate("ParameterListEnum_Custom")) gives true, and the
        /// same text paired with System gives false.
        /// </summary>
        public static bool GetParameterListEnumByDescription(Object e, string description)
        {
            if (!(e is ParameterListEnum))
            {
                return false;
            }
            bool isCorrect = false;
            switch ((ParameterListEnum)e)
            {
                case ParameterListEnum.System:
                    isCorrect = description == Translator.Translate("ParameterListEnum_System");
                    break;
                case ParameterListEnum.Custom:
                    isCorrect = description == Translator.Translate("ParameterListEnum_Custom");
                    break;
                case ParameterListEnum.DifFactory:
                    isCorrect = description == Translator.Translate("ParameterListEnum_DifFactory");
                    break;
                case ParameterListEnum.Modify:
                    isCorrect = description == Translator.Translate("ParameterListEnum_Modify");
                    break;
                default: break;
            }
            return isCorrect;
        }
    }
}
