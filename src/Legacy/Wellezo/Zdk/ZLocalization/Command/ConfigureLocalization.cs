/*
 * Builds and installs the active localizer from a string package. Raw string data is first turned
 * into a StringPackage by a serializer from SerializerFactory, then the override strings are
 * merged in. A conjugator, substituter and pluralizer are created for the package's locale and
 * attached to a new FastLocalizer. The locale code and the localizer are published to
 * WellezoConstants.LocaleCode and ZLoc.instance.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZLocalization.Conjugator;
using Legacy.Wellezo.Zdk.ZLocalization.Pluralizer;
using Legacy.Wellezo.Zdk.ZLocalization.Serializer;
using Legacy.Wellezo.Zdk.ZLocalization.Substituter;

namespace Legacy.Wellezo.Zdk.ZLocalization.Command
{
    /// <summary>
    /// Processes the data provided by the client code into a StringPackage
    /// </summary>
    public class ConfigureLocalization
    {
        public ILocalizer Execute(string localeCode, object stringData, object overrides = null)
        {
            if (String.IsNullOrEmpty(localeCode))
            {
                throw new Exception("Could not configure localization strings, localeCode must be provided.");
            }
            FastLocalizer localizer = null;
            // With null string data, nothing is built or published and null is returned.
            if (stringData != null)
            {
                StringPackage stringPackage = stringData as StringPackage;
                if (stringPackage == null)
                {
                    IStringPackageSerializer serializer = SerializerFactory.NewSerializer(null);
                    stringPackage = serializer.Deserialize(stringData);
                }
                // Overrides are merged before the localizer is built, so it sees the overridden
                // strings.
                AddOverrides(stringPackage, overrides);
                // The locale used from here on comes from the package's locale.
                ILocale locale = stringPackage.locale;
                IConjugator conjugator = ConjugatorFactory.NewConjugator(locale);
                ISubstituter substituter = SubstituterFactory.NewSubstituter(locale);
                IPluralizer pluralizer = PluralizerFactory.NewPluralizer(locale);
                localizer = new FastLocalizer(stringPackage);
                localizer.Conjugator = conjugator;
                localizer.Substituter = substituter;
                localizer.Pluralizer = pluralizer;
                WellezoConstants.LocaleCode = locale.Code;
                ZLoc.instance = localizer;
            }
            return localizer;
        }

        private void AddOverrides(StringPackage stringPackage, object overrides)
        {
            // Only a dictionary from bundle name to key/value strings is applied; any other object
            // is ignored. Bundles not present in the package are skipped. Each string is assigned
            // through the indexer, which replaces an existing key or adds a new one.
            if (overrides != null && overrides is Dictionary<String, Dictionary<String, String>>)
            {
                Dictionary<String, Dictionary<String, String>> overridesDict = overrides as Dictionary<String, Dictionary<String, String>>;
                foreach (var bundleKey in overridesDict.Keys)
                {
                    StringBundle bundle = stringPackage.GetBundle(bundleKey);
                    if (bundle == null)
                    {
                        continue;
                    }
                    var bundleDict = overridesDict[bundleKey];
                    foreach (var stringKey in overridesDict[bundleKey].Keys)
                    {
                        bundle.strings[stringKey] = bundleDict[stringKey];
                    }
                }
            }
        }
    }
}
