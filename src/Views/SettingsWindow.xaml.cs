/*
 * Settings dialog whose checkboxes and language list are filled from StartupManager and the stored
 * config; its handlers write each change back at once. Every handler reloads the config, changes
 * one field and saves it, so fields it does not touch keep their stored values. _isInitializing
 * blocks the handlers while LoadCurrentSettings sets the controls, so filling them in does not
 * trigger a save.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using inNote.Models;
using inNote.Services;

namespace inNote.Views
{
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// True from construction until the first load ends. The load resets it to false even after
        /// a caught error.
        /// </summary>
        private bool _isInitializing = true;

        public SettingsWindow()
        {
            InitializeComponent();
            LoadCurrentSettings();
            
            // The click handlers are attached only after the load, so setting IsChecked while
            // loading cannot reach them.
            CbStartWithWindows.Click += CbStartWithWindows_Click;
            CbShowGuide.Click += CbShowGuide_Click;
            CbAlwaysOnTop.Click += CbAlwaysOnTop_Click;
        }

        private void LoadCurrentSettings()
        {
            _isInitializing = true;
            try
            {
                // The autostart box reflects StartupManager rather than the saved config.
                CbStartWithWindows.IsChecked = StartupManager.IsAutostartEnabled();

                var config = DataManager.LoadConfig();
                if (config != null)
                {
                    CbShowGuide.IsChecked = config.ShowGuideAtStartup;
                    CbAlwaysOnTop.IsChecked = config.DefaultAlwaysOnTop;
                    
                    // Select current language
                    foreach (ComboBoxItem item in CbLanguage.Items)
                    {
                        if (item.Tag != null && item.Tag.ToString() == config.ApplicationLanguage)
                        {
                            CbLanguage.SelectedItem = item;
                            break;
                        }
                    }
                }
            }
            catch (Exception) {}
            _isInitializing = false;
        }

        private void X_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void CbStartWithWindows_Click(object sender, RoutedEventArgs e)
        {
            if (_isInitializing) return;
            StartupManager.SetAutostart(CbStartWithWindows.IsChecked == true);
            // Saved too, because App applies config.StartWithWindows at every start.
            var config = DataManager.LoadConfig();
            config.StartWithWindows = CbStartWithWindows.IsChecked == true;
            DataManager.SaveConfig(config);
        }

        private void CbShowGuide_Click(object sender, RoutedEventArgs e)
        {
            if (_isInitializing) return;
            var config = DataManager.LoadConfig();
            config.ShowGuideAtStartup = CbShowGuide.IsChecked == true;
            DataManager.SaveConfig(config);
        }

        private void CbAlwaysOnTop_Click(object sender, RoutedEventArgs e)
        {
            if (_isInitializing) return;
            var config = DataManager.LoadConfig();
            config.DefaultAlwaysOnTop = CbAlwaysOnTop.IsChecked == true;
            DataManager.SaveConfig(config);
        }

        private void CbLanguage_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_isInitializing) return;
            if (CbLanguage.SelectedItem is ComboBoxItem item && item.Tag != null)
            {
                string languageCode = item.Tag.ToString();
                // The new language is applied at once through LanguageManager and then saved, so
                // it is kept for later starts.
                LanguageManager.ChangeLanguage(languageCode);

                // Save preference
                var config = DataManager.LoadConfig();
                config.ApplicationLanguage = languageCode;
                DataManager.SaveConfig(config);
            }
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left-button press anywhere on the window drags it, since DragMove needs the left
            // button held down.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.Close();
        }
    }
}
