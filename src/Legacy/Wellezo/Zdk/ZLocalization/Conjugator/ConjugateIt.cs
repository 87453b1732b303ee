/*
 * Holds the Italian table of articulated prepositions for Conjugator, for the prepositions a, su,
 * con, in, di and da combined with each article. Example: "di" before "la casa" gives "della
 * casa". The "l'" row yields forms ending in an apostrophe. Conjugator therefore joins them
 * without a space, so "di" before "l'acqua" gives "dell'acqua".
 */
using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk.ZLocalization.Conjugator
{
    public class ConjugateIt : IConjugatorPlugin
    {
        public Dictionary<string, Dictionary<string, object>> Conjugations
        {
            get
            {
                return CONJUGATIONS;
            }
        }

        /// <summary>
        /// The stored form is returned unchanged.
        /// </summary>
        public string Conjugate(object conjugation, string value)
        {
            return (string)conjugation;
        }

        private static Dictionary<string, Dictionary<string, object>> CONJUGATIONS = new Dictionary<string, Dictionary<string, object>>{
            {"le", new Dictionary<string, object> {
                {"a", "alle"},
                {"su", "sulle"},
                {"con", "colle"},
                {"in", "nelle"},
                {"di", "delle"},
                {"da", "dalle"}
            }},
            {"lo", new Dictionary<string, object> {
                {"a", "allo"},
                {"su", "sullo"},
                {"con", "collo"},
                {"in", "nello"},
                {"di", "dello"},
                {"da", "dallo"}
            }},
            {"il", new Dictionary<string, object> {
                {"a", "al"},
                {"su", "sul"},
                {"con", "col"},
                {"in", "nel"},
                {"di", "del"},
                {"da", "dal"}
            }},
            {"gli", new Dictionary<string, object> {
                {"a", "agli"},
                {"su", "sugli"},
                {"con", "cogli"},
                {"in", "negli"},
                {"di", "degli"},
                {"da", "dagli"}
            }},
            {"l'", new Dictionary<string, object> {
                {"a", "all'"},
                {"su", "sull'"},
                {"con", "coll'"},
                {"in", "nell'"},
                {"di", "dell'"},
                {"da", "dall'"}
            }},
            {"i", new Dictionary<string, object> {
                {"a", "ai"},
                {"su", "sui"},
                {"con", "coi"},
                {"in", "nei"},
                {"di", "dei"},
                {"da", "dai"}
            }},
            {"la", new Dictionary<string, object> {
                {"a", "alla"},
                {"su", "sulla"},
                {"con", "colla"},
                {"in", "nella"},
                {"di", "della"},
                {"da", "dalla"}
            }}
        };
    }
}
