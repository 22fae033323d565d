using System.Collections.Generic;
using System.Text.Json;

namespace Garrovel.TranslatorLibrary
{
    /// <summary>
    /// The program's texts by key, read from Texts.json that ships in this assembly.
    /// </summary>
    public static class Translator
    {
        private static readonly Dictionary<string, string> _texts = Load();

        /// <summary>
        /// The text of the key, or the key itself when it has no text.
        /// </summary>
        public static string Translate(string key)
        {
            return _texts.TryGetValue(key, out var text) ? text : key;
        }

        private static Dictionary<string, string> Load()
        {
            using var stream = typeof(Translator).Assembly.GetManifestResourceStream("Texts.json");
            return JsonSerializer.Deserialize<Dictionary<string, string>>(stream);
        }
    }
}
