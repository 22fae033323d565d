using System.Configuration;

namespace Garrovel.ParameterList
{
    /// <summary>
    /// The page's stored settings, in the program's appSettings: the download mode it starts in
    /// ("multi" for multi-download) and the list background ("NewRowColor" for the coloured rows).
    /// </summary>
    internal static class RegistryManager
    {
        public static string GetMultiWriteKey()
        {
            return ConfigurationManager.AppSettings["MultiWriteKey"];
        }

        public static string GetListBackground()
        {
            return ConfigurationManager.AppSettings["ListBackground"];
        }
    }
}
