using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using inNote.Models;
using inNote.Views;

namespace inNote.Services
{
    /// <summary>
    /// Asks the update server at AppConfig.UpdateUrl for the latest version and offers it in
    /// UpdateWindow. Every failure is silent.
    /// </summary>
    public static class UpdateService
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        // App starts this without waiting for it, and nothing may escape it.
        public static async void CheckForUpdatesAsync()
        {
            try
            {
                AppConfig config = DataManager.LoadConfig();
                var update = await FindUpdateAsync(config);
                if (update != null)
                {
                    Application.Current.Dispatcher.Invoke(() => new UpdateWindow(update.Value.Version, update.Value.Changelog, config).Show());
                }
            }
            catch { }
        }

        /// <summary>
        /// The server answers plain text: the version on the first line, the changelog on the
        /// rest. Returns null unless that version is newer than this one and not ignored.
        /// </summary>
        public static async Task<(string Version, string Changelog)?> FindUpdateAsync(AppConfig config)
        {
            try
            {
                string answer = await Client.GetStringAsync(config.UpdateUrl);
                string[] parts = answer.Split('\n', 2);
                string version = parts[0].Trim();
                string changelog = parts.Length > 1 ? parts[1].Trim() : string.Empty;

                Version current = typeof(UpdateService).Assembly.GetName().Version ?? new Version(1, 0);
                if (Version.TryParse(version, out Version? latest) && latest > current && version != config.IgnoredVersion)
                {
                    return (version, changelog);
                }
            }
            catch { }
            return null;
        }
    }
}
