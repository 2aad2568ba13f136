/*
 * Picks and applies the interface language by swapping a single merged resource dictionary in the
 * application's resources; codes outside the supported list fall back to en-US.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace inNote.Services
{
    /// <summary>
    /// Swaps the string dictionary in Languages/ that every DynamicResource label reads.
    /// </summary>
    public static class LanguageManager
    {
        private static readonly string[] SupportedLanguages = { "fr-FR", "en-US", "es-ES", "de-DE", "tr-TR" };
        private const string DefaultLanguage = "en-US";

        private static ResourceDictionary? _currentDictionary;

        public static string DetectSystemLanguage()
        {
            string systemLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            // Matches on the two-letter prefix: a de-AT interface gives "de", which finds de-DE,
            // while ja-JP finds nothing and gives en-US.
            return SupportedLanguages.FirstOrDefault(code => code.StartsWith(systemLanguage + "-")) ?? DefaultLanguage;
        }

        public static void ChangeLanguage(string languageCode)
        {
            if (!SupportedLanguages.Contains(languageCode)) languageCode = DefaultLanguage;

            var dictionary = new ResourceDictionary
            {
                Source = new Uri($"/Languages/{languageCode}.xaml", UriKind.Relative)
            };

            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            // Removing the previous dictionary first keeps only one language merged; the first
            // call has none to remove.
            if (_currentDictionary != null) mergedDictionaries.Remove(_currentDictionary);
            mergedDictionaries.Add(dictionary);
            _currentDictionary = dictionary;
        }
    }
}
