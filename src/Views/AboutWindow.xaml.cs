/*
 * Shows an about dialog whose version line joins a localized prefix resource with the assembly's
 * major.minor version, and closes on any click or on Enter; a separate handler opens a feedback
 * mail draft through the shell.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;

namespace inNote.Views
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            Version appVersion = Assembly.GetExecutingAssembly()?.GetName()?.Version ?? new Version(1, 0);
            string versionPrefix = TryFindResource("Str_About_Version") as string ?? "Version";
            TxtAboutVersion.Text = $"{versionPrefix} {appVersion.ToString(2)}";
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => this.Close();

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                this.Close();
            }
        }

        private void Email_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so the bubbling click is not also treated as a window click that
            // closes the dialog.
            e.Handled = true;
            try
            {

                string subject = Uri.EscapeDataString("inNote Feedback");
                string url = $"mailto:jaldalia@gmail.com?subject={subject}";
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = url, UseShellExecute = true });
            }
            catch { }
        }
    }
}
