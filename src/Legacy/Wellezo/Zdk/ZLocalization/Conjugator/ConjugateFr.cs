/*
 * Holds the French contraction table for Conjugator. Most entries are plain strings. The "des"
 * entry instead holds a vowel/consonant choice, which Conjugate resolves from the first letter of
 * the text that follows.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Legacy.Wellezo.Zdk.ZLocalization.Conjugator
{
    public class ConjugateFr : IConjugatorPlugin
    {
        /// <summary>
        /// Lists lowercase plain and accented vowels used as a lookup set. The int values are not
        /// read. Letters absent from this list, such as "h" and "y", take the consonant form.
        /// </summary>
        private static Dictionary<string, int> VOWELS = new Dictionary<string, int> {
            {"a", 1},
            {"à", 1},
            {"á", 1},
            {"â", 1},
            {"ä", 1},
            {"e", 1},
            {"è", 1},
            {"é", 1},
            {"ê", 1},
            {"ë", 1},
            {"i", 1},
            {"ì", 1},
            {"í", 1},
            {"î", 1},
            {"ï", 1},
            {"o", 1},
            {"ò", 1},
            {"ó", 1},
            {"ô", 1},
            {"ö", 1},
            {"u", 1},
            {"ù", 1},
            {"ú", 1},
            {"û", 1},
            {"ü", 1}
        };

        /// <summary>
        /// Example: "à" before "les enfants" gives "aux enfants", and "de" before "le chat" gives
        /// "du chat".
        /// </summary>
        private static Dictionary<string, Dictionary<string, object>> CONJUGATIONS = new Dictionary<string, Dictionary<string, object>>{
            {"le", new Dictionary<string, object> {
                    {"de", "du"},
                    {"à", "au"}
                }},
                {"les", new Dictionary<string, object> {
                    {"de", "des"},
                    {"à", "aux"}
                }},
                {"un", new Dictionary<string, object> {
                    {"de", "d'un"}
                }},
                {"une", new Dictionary<string, object> {
                    {"de", "d'une"}
                }},
                {"des", new Dictionary<string, object> {
                    {"de", new Dictionary<string, string>() { // Different contraction for vowel and consonant
                            {VOWEL, "d'"},
                            {CONSONANT, "de"}
                        }
                    }
                }}
        };

        /// <summary>
        /// Captures the first non-whitespace character, so leading spaces are skipped.
        /// </summary>
        private static Regex FIRST_LETTER = new Regex(@"(?<firstLetter>\S)");
        private const string VOWEL = "vowel";
        private const string CONSONANT = "consonant";

        public Dictionary<string, Dictionary<string, object>> Conjugations
        {
            get
            {
                return CONJUGATIONS;
            }
        }

        /// <summary>
        /// Plain strings are returned as stored. For the "des" entry, the first letter of val picks
        /// the form. Example: "amis" starts with the vowel "a" and gives "d'", so Conjugator joins
        /// it without a space as "d'amis". "livres" gives "de". Text with no visible character also
        /// gets the consonant form.
        /// </summary>
        public string Conjugate(object conjugation, string val)
        {
            string toConjugateTo = null;
            if (conjugation is string)
            {
                toConjugateTo = (string)conjugation;
            }
            else
            {
                // Object here should be dictionary with vowel/consonant
                var optionByType = conjugation as Dictionary<string, string>;
                Match match = FIRST_LETTER.Match(val);
                if (match.Success)
                {
                    GroupCollection groups = match.Groups;
                    string firstLetter = groups["firstLetter"].Value;
                    // Lowercasing lets capitalised words such as "Amis" match the lowercase vowel
                    // list.
                    firstLetter = firstLetter.ToLower();
                    if (VOWELS.ContainsKey(firstLetter))
                    {
                        toConjugateTo = optionByType[VOWEL];
                    }
                    else
                    {
                        toConjugateTo = optionByType[CONSONANT];
                    }
                }
                else
                {
                    toConjugateTo = optionByType[CONSONANT];
                }
            }
            return toConjugateTo;
        }
    }
}
