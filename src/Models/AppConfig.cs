namespace inNote.Models
{
    /// <summary>
    /// The settings stored in config.xml. A field missing from the file keeps the default below.
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// Empty until the first save; App then detects the system language once.
        /// </summary>
        public string ApplicationLanguage { get; set; } = string.Empty;

        public bool StartWithWindows { get; set; }

        public bool ShowGuideAtStartup { get; set; } = true;

        public bool DefaultAlwaysOnTop { get; set; }

        public string IgnoredVersion { get; set; } = string.Empty;

        /// <summary>
        /// Answers the latest version on its first line and the changelog on the rest.
        /// </summary>
        public string UpdateUrl { get; set; } = "https://store.example/inNote/version.txt";
    }
}
