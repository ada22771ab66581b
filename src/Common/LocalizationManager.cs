using System.IO;

namespace BIMTech_Common_CS
{
    public class Language
    {
        public string iShortCode;
    }

    public static class LocalizationManager
    {
        // The language config.ini names now: cs when it names none, en when it names one with no string table.
        public static Language GetLang()
        {
            string code = new Config().GetProperty("lang");
            if (code == "")
                code = "cs";
            if (!File.Exists(TablePath(code)))
                code = "en";
            return new Language { iShortCode = code };
        }

        // The text for key in the current language; a line break written as \n in the table becomes newLine.
        public static string GetString(string key, char newLine)
        {
            Config.ReadKeyValues(TablePath(GetLang().iShortCode)).TryGetValue(key, out string text);
            return (text ?? key).Replace("\\n", newLine.ToString());
        }

        private static string TablePath(string code) => Settings.Instance.ResourcesDir + "strings_" + code + ".txt";
    }
}
