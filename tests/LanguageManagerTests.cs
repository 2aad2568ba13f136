/*
 * Checks that every language dictionary defines exactly the Str_ keys the source uses, and that
 * system-language detection maps an interface culture to a supported code. The source is found by
 * walking up from the test's output folder to the one holding src/inNote.csproj.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using inNote.Services;
using Xunit;

namespace inNote.Tests
{
    public class LanguageManagerTests
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static string SourceFolder()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "src", "inNote.csproj"))) folder = folder.Parent!;
            return Path.Combine(folder.FullName, "src");
        }

        [Fact]
        public void EveryDictionaryDefinesExactlyTheKeysTheProgramUses()
        {
            string src = SourceFolder();
            string languages = Path.Combine(src, "Languages");
            // Collects every Str_ token from .xaml and .cs files under src, skipping the
            // dictionaries themselves and any path containing obj.
            var usedKeys = Directory.GetFiles(src, "*.*", SearchOption.AllDirectories)
                .Where(f => (f.EndsWith(".xaml") || f.EndsWith(".cs")) && !f.StartsWith(languages) && !f.Contains("obj"))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"\bStr_\w+").Select(m => m.Value))
                .ToHashSet();
            // Confirms the scan found keys at all; TrayManager uses this one.
            Assert.Contains("Str_TrayNewNote", usedKeys);

            foreach (string code in new[] { "fr-FR", "en-US", "es-ES", "de-DE", "tr-TR" })
            {
                var definedKeys = XDocument.Load(Path.Combine(languages, code + ".xaml")).Root!.Elements()
                    .Select(e => e.Attribute(Xaml + "Key")!.Value)
                    .ToHashSet();
                // The message names keys used but not defined and keys defined but unused, per
                // language.
                Assert.True(usedKeys.SetEquals(definedKeys), $"{code}: missing {string.Join(", ", usedKeys.Except(definedKeys))}; unused {string.Join(", ", definedKeys.Except(usedKeys))}");
            }
        }

        [Theory]
        [InlineData("de-AT", "de-DE")]
        [InlineData("ja-JP", "en-US")]
        public void DetectSystemLanguageFollowsTheInterfaceLanguage(string systemCulture, string expected)
        {
            CultureInfo before = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo(systemCulture);
                Assert.Equal(expected, LanguageManager.DetectSystemLanguage());
            }
            finally
            {
                // Restoring the culture in finally keeps a failed assertion from changing the
                // culture for later code on this thread.
                CultureInfo.CurrentUICulture = before;
            }
        }
    }
}
