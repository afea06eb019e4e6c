// Stand-in for the SpiffyBit plug-ins: Localization (a text per key and language, read from the table
// Assets/Resources/Localization/<Language>.txt, one "key<TAB>text" a line; a language without a table
// reads English's; a missing key gives a text with "ERROR") and EpicOnlineServices (store platforms and
// recorded achievements).
using System.Collections.Generic;
using UnityEngine;

namespace SpiffyBit.Localization
{
    public class Localization
    {
        public static SystemLanguage Language = SystemLanguage.English;
        static readonly Dictionary<SystemLanguage, Dictionary<string, string>> tablas = new Dictionary<SystemLanguage, Dictionary<string, string>>();

        static Dictionary<string, string> Tabla(SystemLanguage idioma)
        {
            if (tablas.TryGetValue(idioma, out var t)) return t;
            TextAsset archivo = Resources.Load<TextAsset>("Localization/" + idioma);
            if (archivo == null) return tablas[idioma] = idioma == SystemLanguage.English ? new Dictionary<string, string>() : Tabla(SystemLanguage.English);
            t = new Dictionary<string, string>();
            foreach (string linea in archivo.text.Split('\n'))
            {
                int tab = linea.IndexOf('\t');
                if (tab > 0) t[linea.Substring(0, tab)] = linea.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
            return tablas[idioma] = t;
        }

        public static string Get(string clave) => Tabla(Language).TryGetValue(clave, out string s) ? s : "ERROR: no text for " + clave;
    }
}

namespace SpiffyBit.EpicOnlineServices
{
    public enum StorePlatform { NONE, STEAM, EPIC }

    public class EpicAchievements
    {
        public static readonly HashSet<string> logros = new HashSet<string>();
        public static void UnlockAchievement(string id) => logros.Add(id);
    }
}
