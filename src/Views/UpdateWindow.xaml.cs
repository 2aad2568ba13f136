/*
 * Update prompt that shows the new version and its changelog, centred on the primary screen once
 * loaded. Upgrade opens the store page through the shell, Later just closes, and Ignore stores the
 * version as IgnoredVersion in the passed config and saves it.
 */
using System.Windows;
using System.Windows.Input;
using inNote.Services;

namespace inNote.Views
{
    public partial class UpdateWindow : Window
    {
        private readonly string _newVersion;
        private readonly Models.AppConfig _config;

        public UpdateWindow(string version, string changelog, Models.AppConfig config)
        {
            InitializeComponent();
            _newVersion = version;
            _config = config;

            TxtVersion.Text = $"inNote v{version}";
            TxtChangelog.Text = changelog;

            this.Loaded += (s, e) =>
            {
                this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
                this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
            };
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void Upgrade_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute lets the operating system open the address with its default
                // handler. Any failure is ignored, and the window closes either way.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://store.example") { UseShellExecute = true });
            }
            catch { }
            this.Close();
        }

        private void Later_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Ignore_Click(object sender, RoutedEventArgs e)
        {
            // The config instance passed in is changed and saved whole, so the caller's object
            // holds the ignored version too.
            _config.IgnoredVersion = _newVersion;
            DataManager.SaveConfig(_config);
            this.Close();
        }
    }
}
