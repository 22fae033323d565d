using Garrovel.TranslatorLibrary;

namespace Garrovel.ParameterList
{
    //class used to hold shared constants and texts that don't depend on a view
    internal class CommonHelper
    {
        /// <summary>
        /// Image paths are relative, so they resolve against the location of the view that uses
        /// them.
        /// </summary>
        public const string RootImagePath = "../Assets/Image/root.png";
        public const string LeafImagePath = "../Assets/Image/leaf.png";

        /// <summary>
        /// the filter content of the value list import and export
        /// </summary>
        public const string Filter = "Excel files(*.xlsx)|*.xlsx|"
                                   + "Json files(*.json)|*.json|"
                                   + "Binary files(*.dat)|*.dat|"
                                   + "All type files(*.*)|*.*";

        /// <summary>
        /// Used when a custom parameter group is saved or loaded, so only binary files are offered
        /// here.
        /// </summary>
        public const string FilterCustomFile = "Binary files(*.dat)|*.dat";

        /// <summary>
        /// Comparison files are offered only as Excel, plus the all-files fallback.
        /// </summary>
        public const string FilterCompare = "Excel files(*.xlsx)|*.xlsx|"
                                          + "All type files(*.*)|*.*";

        //CommandParameter
        public const string AddCommandParameter = "add";
        /// <summary>
        /// These strings arrive as command parameters and are compared by value, so changing one
        /// means changing every binding that passes it.
        /// </summary>
        public const string ModifyCommandParameter = "modify";
        public const string DeleteCommandParameter = "delete";
        public const string CopycustomCommandParameter = "copycustom";

        //the title context of list item header
        public static string ItemHeader_AddMonitor = Translator.Translate("ParameterList_AddToMonitorView");
        /// <summary>
        /// Static fields are translated once, when the class is first used, so a language switch
        /// made later does not change these texts.
        /// </summary>
        public static string ItemHeader_Add =   Translator.Translate("ParameterList_AddToCustomGroup");
        public static string ItemHeader_CreateArray = Translator.Translate("ParameterList_CreateArray");
        public static string ItemHeader_AddCustomGroup = Translator.Translate("ParameterList_AddCustomGroup");

        //the header of the display type column, which the page compares with
        public static string ShowTypeHeader = Translator.Translate("ParameterList_ShowType");

        //the title context of value list
        public static string OverlayString = Translator.Translate("ParameterList_Overlay");
        public static string InlineString = Translator.Translate("ParameterList_Inline");

        //The content of the dialog box used in the value list
        public static string AffirmativeButtonText = Translator.Translate("ParameterList_OK");
        public static string NegativeButtonText = Translator.Translate("ParameterList_Cancel");

        //the title context of parameter upload and download result view
        public static string UploadString = Translator.Translate("ParameterList_Upload");
        public static string DownloadString = Translator.Translate("ParameterList_Download");
        public static string UploadProgress = Translator.Translate("ParameterList_UploadProgress");
        public static string DownloadProgress = Translator.Translate("ParameterList_DownloadProgress");
        public static string Success = Translator.Translate("ParameterList_Success");
        public static string CompleteRecordTitle = Translator.Translate("ParameterList_SuccessReocrdNum");
        public static string FailureRecordTitle = Translator.Translate("ParameterList_FailReocrdNum");
        public static string ParameterAddress = Translator.Translate("ParameterList_ParamAddress");

        //the content of the Dialog box used to delete customGroup
        public static string DialogTitleDelete = Translator.Translate("ParameterList_DeleteCustomGroup");
        public static string DialogMessageDelete = Translator.Translate("ParameterList_SureToDeleteCustomGroup");

        //the content of the Dialog box used to export parameters
        public static string DialogTitleExport = Translator.Translate("ParameterList_ParamExport");
        public static string DialogMessageExport_noFile = Translator.Translate("ParameterList_ParamExportNoFile");
        public static string DialogMessageExport_success = Translator.Translate("ParameterList_ParamExportSuccess");
        public static string DialogMessageExport_noParams = Translator.Translate("ParameterList_ParamExportNoParam");

        //the content of the Dialog box used to upload parameters
        public static string DialogTitleUpload = Translator.Translate("ParameterList_ParamUpload");
        public static string DialogMessageUpload_noParams = Translator.Translate("ParameterList_ParamUploadNoParams");
        public static string DialogMessageUpload_noParams_check = Translator.Translate("ParameterList_ParamUploadNoParamsCheck");
        public static string DialogMessageUpload_offline = Translator.Translate("ParameterList_ParamUploadOffline");

        //the content of the Dialog box used to download parameters
        public static string DialogTitleDownload = Translator.Translate("ParameterList_ParamDownload");
        public static string DialogMessageDownload_offline = Translator.Translate("ParameterList_ParamDownloadOffline");
        public static string DialogMessageDownload_fileIsNotMatched = Translator.Translate("ParameterList_VariableFileIsNotMatched");


        //the content of the Dialog box used to reset parameters
        public static string DialogTitleReset = Translator.Translate("ParameterList_ParamReset");
        public static string DialogMessageReset_tips = Translator.Translate("ParameterList_SureToParamReset");
        public static string DialogMessageReset_offline = Translator.Translate("ParameterList_ParamResetOffline");
        public static string DialogMessageReset_success = Translator.Translate("ParameterList_ParamResetSuccess");
        public static string DialogMessageReset_failed = Translator.Translate("ParameterList_ParamResetFail");

        //the content of the Dialog box used to compare parameters
        public static string DialogTitleCompare = Translator.Translate("ParameterList_ParamCompare");
        public static string CompareValueFirstToSecond = Translator.Translate("ParameterList_CompareFirstToSecond");
        public static string CompareValueSecondToFirst = Translator.Translate("ParameterList_CompareSecondToFirst");

        //Select all
        public static string AllSelectId = "AllSelectId";
        public static string AllSelectName = Translator.Translate("ParameterList_AllSelect");


        //the content of the Dialog box used to save custom Param
        public static string DialogTitleSaveCustom = Translator.Translate("ParameterList_SaveCustomParam");
        public static string DialogMessageSaveCustom_null = Translator.Translate("ParameterList_CustomParamNameIsNotNull");
        public static string DialogMessageSaveCustom_repeat = Translator.Translate("ParameterList_CustomParamIdIsExist");

        /// <summary>
        /// These menu headers are fixed literals and do not go through the translator, unlike the
        /// texts around them.
        /// </summary>
        public static string CancelExpandedMenuHeader_default = "撤销数组/结构体";
        public static string CancelExpandedMenuHeader_tmpArray = "撤销临时数组";
        public static string CancelExpandedMenuHeader_tmpStruct = "撤销临时结构体";
        public static string CancelExpandedMenuHeader_perArray = "撤销永久数组";
        public static string CancelExpandedMenuHeader_perStruct = "撤销永久结构体";

        //the content of the Dialog box used to clear custom group
        public static string ClearCustomGroup_title = Translator.Translate("ParameterList_Prompt");
        public static string ClearCustomGroup_msg = Translator.Translate("ParameterList_SureToClearAllCustomGroup");

        //the name of the view just get from app.xaml
        public const string CustomParameterWindow = "CustomParameterWindow";

        //Flyout
        public const string Flyout_GarrovelSettingsFlyout = "GarrovelSettingsFlyout";
        /// <summary>
        /// The value differs in spelling from the constant's name, so it must be kept exactly as it
        /// is to match the registered control.
        /// </summary>
        public const string Flyout_RibbonControl = "ribbinControl";
        public const string SelectParameterWindow = "SelectParameterWindow";
        public const string ProgressWindow = "ProgressWindow_List";
        public const string ParameterCompareWindow = "ParameterCompareWindow";
        public const string MainWindow = "main";
        public const string ViewSettingWindow = "ViewSettingWindow";
        public const string UploadSelectWindow = "UploadSelectWindow";
        public const string MultiWriteWindow = "MultiWriteWindow";
    }
}
