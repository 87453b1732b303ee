/*
 * Merges a preposition with the article that begins the following text, using a table from an
 * IConjugatorPlugin. Format builds a case-insensitive pattern of the plugin's articles on first
 * use and matches it at the start of the replacement. It then looks up the lowercased article and
 * the lowercased antecedent in the plugin's nested table, and lets the plugin choose the
 * contracted form. Setting Plugin drops the cached pattern so the next Format rebuilds it. Plugin
 * must be set before Format is called.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Legacy.Wellezo.Zdk.ZLocalization.Conjugator
{
    public class Conjugator : IConjugator
    {
        private const string EMPTY_STRING = "";
        private const string APOSTROPHE = "'";
        private const string SPACE = " ";
        private static Regex TRAILING_SPACES = new Regex(@"\s+$");
        private static Dictionary<string, object> EMPTY_OBJECT = new Dictionary<string, object>();

        private IConjugatorPlugin plugin;
        /// <summary>
        /// The pattern is cached from the plugin's keys and built on the first Format call.
        /// </summary>
        private Regex conjunctionRegex;

        public IConjugatorPlugin Plugin
        {
            get
            {
                return plugin;
            }
            set
            {
                plugin = value;
                conjunctionRegex = null; // reset pattern
            }
        }

        public Conjugator()
        {
        }

        public string Format(string antecedent, string replacement, bool useSpace)
        {
            if (conjunctionRegex == null)
            {
                conjunctionRegex = GetConjugationPattern();
            }
            string replacementToUse = replacement;
            // This is the result when no article matches or the table has no contraction for the
            // antecedent. Both parts are kept unchanged, with a space between them when useSpace
            // is set.
            string defaultValue = useSpace ? antecedent + SPACE + replacement : antecedent + replacement;
            MatchCollection matches = conjunctionRegex.Matches(replacement);
            if (matches.Count > 0)
            {
                // The pattern is anchored at the start, so only this first match matters.
                Match match = matches[0];
                string stringToConjugate = match.Value;
                // The length is taken before lowercasing and trimming, so Substring removes the
                // article and its trailing space from the original text. Example: "le chat"
                // matches "le ", giving length 3 and the remainder "chat".
                int lengthOfConjunction = stringToConjugate.Length;
                stringToConjugate = stringToConjugate.ToLower();
                stringToConjugate = TRAILING_SPACES.Replace(stringToConjugate, EMPTY_STRING);
                replacementToUse = replacement.Substring(lengthOfConjunction);
                Dictionary<string, Dictionary<string, object>> conjugations = plugin.Conjugations;
                Dictionary<string, object> conjugation = EMPTY_OBJECT;
                if (conjugations.ContainsKey(stringToConjugate))
                {
                    conjugation = conjugations[stringToConjugate];
                }
                string antecedentLowCase = antecedent.ToLower();
                if (conjugation.ContainsKey(antecedentLowCase))
                {
                    object conjugatedNoun = conjugation[antecedentLowCase];
                    // Example with the French table: antecedent "de" and article "le" give "du",
                    // so the result is "du chat". An uppercase "Le" also matches and is replaced
                    // by the lowercase form.
                    antecedent = plugin.Conjugate(conjugatedNoun, replacementToUse);
                    // A contraction ending in an apostrophe, such as "d'", attaches directly to
                    // the next word. This overrides the caller's useSpace setting.
                    useSpace = !antecedent.EndsWith(APOSTROPHE);
                    defaultValue = useSpace ? antecedent + SPACE + replacementToUse : antecedent + replacementToUse;
                }
            }
            return defaultValue;
        }

        private Regex GetConjugationPattern()
        {
            List<string> words = new List<string>();
            foreach (string key in plugin.Conjugations.Keys)
            {
                // Articles are matched with a following space so that "le" does not match the
                // start of "les" or "lecture". Keys ending in an apostrophe, like "l'", are
                // matched as they are because the word follows directly.
                if (key[key.Length - 1] != '\'')
                {
                    words.Add(key + " ");
                }
                else
                {
                    words.Add(key);
                }
            }

            string stringPattern = Utilities.JoinList(words, "|");
            // The pattern is built from the keys joined by "|" inside a start-anchored group, for
            // example ^(le |les |un |...).
            return new Regex(@"^(" + stringPattern + ")", RegexOptions.IgnoreCase);
        }
    }
}
