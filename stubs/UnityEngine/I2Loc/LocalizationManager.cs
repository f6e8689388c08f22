// Small working replacement for I2 Localization's LocalizationManager: reads the game's terms file
// Resources/I2Languages.csv once (a Key column, then one column per language) and answers from it.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string LanguagePref = "I2 Language";

        private static List<string> _languages;
        private static Dictionary<string, List<string>> _terms;

        // Kept in PlayerPrefs; the file's first language until one of its languages is chosen.
        public static string CurrentLanguage
        {
            get
            {
                Load();
                string language = PlayerPrefs.GetString(LanguagePref, string.Empty);
                if (_languages.Contains(language))
                    return language;
                return _languages.Count > 0 ? _languages[0] : string.Empty;
            }
            set
            {
                Load();
                if (_languages.Contains(value))
                    PlayerPrefs.SetString(LanguagePref, value);
            }
        }

        // Only the file's language names match: the game passes no region to discard.
        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true)
        {
            Load();
            return _languages.Contains(Language);
        }

        // A term the file does not hold comes back as itself, so the screen shows the key rather than
        // nothing; an empty cell falls back to the first language. No language here is right-to-left,
        // so the RTL arguments change nothing.
        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0)
        {
            Load();
            List<string> translations;
            if (Term == null || !_terms.TryGetValue(Term, out translations))
                return Term;
            string translation = Cell(translations, _languages.IndexOf(CurrentLanguage));
            return translation.Length > 0 ? translation : Cell(translations, 0);
        }

        private static string Cell(List<string> cells, int index)
        {
            return index >= 0 && index < cells.Count ? cells[index] : string.Empty;
        }

        private static void Load()
        {
            if (_terms != null)
                return;
            _languages = new List<string>();
            _terms = new Dictionary<string, List<string>>();
            List<List<string>> rows = ParseCsv(Resources.Load<TextAsset>("I2Languages").text);
            if (rows.Count == 0)
                return;
            _languages.AddRange(rows[0].GetRange(1, rows[0].Count - 1));
            for (int i = 1; i < rows.Count; i++)
            {
                if (rows[i][0].Length > 0)
                    _terms[rows[i][0]] = rows[i].GetRange(1, rows[i].Count - 1);
            }
        }

        // Fields may be quoted; inside quotes, commas and line breaks are text and "" is one quote.
        private static List<List<string>> ParseCsv(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        field.Append(text[i++]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                    quoted = true;
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                    field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
