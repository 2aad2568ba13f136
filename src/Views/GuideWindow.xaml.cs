/*
 * Runs a ten-slide onboarding guide with previous/next navigation, a show-at-startup checkbox and
 * a language picker. Each setting is saved at once by loading the config, changing one field and
 * saving it back. The _isInitializing flag is raised while controls are filled from the config, so
 * the selection events this raises do not write the config again. Closing the window creates a
 * note when none exist, so the user has at least one note after the guide.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using inNote.Models;
using inNote.Services;

namespace inNote.Views
{
    public partial class GuideWindow : Window
    {
        /// <summary>
        /// Zero-based index of the visible slide, kept between 0 and TotalSlides - 1 by the
        /// navigation handlers.
        /// </summary>
        private int _currentSlideIndex;
        /// <summary>
        /// Must match the number of Slide elements that ShowSlide toggles, Slide0 to Slide9.
        /// </summary>
        private const int TotalSlides = 10;
        /// <summary>
        /// Starts true so SelectionChanged events raised while the constructor selects the saved
        /// language are ignored by ComboLang_SelectionChanged.
        /// </summary>
        private bool _isInitializing = true;

        public GuideWindow()
        {
            InitializeComponent();

            // Select matching language in language combo box safely without locking
            AppConfig configInit = DataManager.LoadConfig();
            if (configInit != null)
            {
                foreach (var item in ComboLang.Items)
                {
                    // Items are matched by Tag, which holds the culture name stored in
                    // ApplicationLanguage; if no item matches, this loop selects nothing.
                    if (item is ComboBoxItem cbItem && cbItem.Tag != null && cbItem.Tag.ToString() == configInit.ApplicationLanguage)
                    {
                        ComboLang.SelectedItem = cbItem;
                        break;
                    }
                }
            }

            // Cleared before LoadCurrentSettings, which sets and clears the flag itself around
            // filling the checkbox.
            _isInitializing = false;

            LoadCurrentSettings();
            _currentSlideIndex = 0;
            ShowSlide();
            UpdateNavigationButtons();

            // Subscribe to checkbox Click event instead of IsChecked binding to prevent double-toggle UI revert issues
            CbShowGuide.Click += CbShowGuide_Click;
            this.Closed += GuideWindow_Closed;
        }

        private void LoadCurrentSettings()
        {
            // The flag guards the checkbox while its value comes from the config; a load failure
            // is swallowed and leaves the checkbox unchanged.
            _isInitializing = true;
            try
            {
                AppConfig config = DataManager.LoadConfig();
                if (config != null)
                {
                    CbShowGuide.IsChecked = config.ShowGuideAtStartup;
                }
            }
            catch { }
            _isInitializing = false;
        }

        /// <summary>
        /// Collapses every slide, then shows only the one at _currentSlideIndex; an index outside 0
        /// to 9 leaves all slides hidden.
        /// </summary>
        private void ShowSlide()
        {
            if (Slide0 != null) Slide0.Visibility = Visibility.Collapsed;
            if (Slide1 != null) Slide1.Visibility = Visibility.Collapsed;
            if (Slide2 != null) Slide2.Visibility = Visibility.Collapsed;
            if (Slide3 != null) Slide3.Visibility = Visibility.Collapsed;
            if (Slide4 != null) Slide4.Visibility = Visibility.Collapsed;
            if (Slide5 != null) Slide5.Visibility = Visibility.Collapsed;
            if (Slide6 != null) Slide6.Visibility = Visibility.Collapsed;
            if (Slide7 != null) Slide7.Visibility = Visibility.Collapsed;
            if (Slide8 != null) Slide8.Visibility = Visibility.Collapsed;
            if (Slide9 != null) Slide9.Visibility = Visibility.Collapsed;

            switch (_currentSlideIndex)
            {
                case 0: if (Slide0 != null) Slide0.Visibility = Visibility.Visible; break;
                case 1: if (Slide1 != null) Slide1.Visibility = Visibility.Visible; break;
                case 2: if (Slide2 != null) Slide2.Visibility = Visibility.Visible; break;
                case 3: if (Slide3 != null) Slide3.Visibility = Visibility.Visible; break;
                case 4: if (Slide4 != null) Slide4.Visibility = Visibility.Visible; break;
                case 5: if (Slide5 != null) Slide5.Visibility = Visibility.Visible; break;
                case 6: if (Slide6 != null) Slide6.Visibility = Visibility.Visible; break;
                case 7: if (Slide7 != null) Slide7.Visibility = Visibility.Visible; break;
                case 8: if (Slide8 != null) Slide8.Visibility = Visibility.Visible; break;
                case 9: if (Slide9 != null) Slide9.Visibility = Visibility.Visible; break;
            }
        }

        /// <summary>
        /// Hides Prev on the first slide and Next on the last; with 10 slides, Next disappears at
        /// index 9.
        /// </summary>
        private void UpdateNavigationButtons()
        {
            // Previous Button
            if (_currentSlideIndex == 0)
                BtnPrev.Visibility = Visibility.Collapsed;
            else
                BtnPrev.Visibility = Visibility.Visible;

            // Next Button
            if (_currentSlideIndex == TotalSlides - 1)
                BtnNext.Visibility = Visibility.Collapsed;
            else
                BtnNext.Visibility = Visibility.Visible;
        }

        private void BtnPrev_Click(object sender, RoutedEventArgs e)
        {
            // The bounds check keeps the index in range even if the handler runs while Prev should
            // be hidden.
            if (_currentSlideIndex > 0)
            {
                _currentSlideIndex--;
                ShowSlide();
                UpdateNavigationButtons();
            }
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            // Stops at TotalSlides - 1, so index 9 is the last reachable slide.
            if (_currentSlideIndex < TotalSlides - 1)
            {
                _currentSlideIndex++;
                ShowSlide();
                UpdateNavigationButtons();
            }
        }

        /// <summary>
        /// Reads IsChecked on Click instead of through a binding; a null (indeterminate) state is
        /// saved as false. The config is reloaded first so fields saved by other handlers are kept.
        /// </summary>
        private void CbShowGuide_Click(object sender, RoutedEventArgs e)
        {
            if (_isInitializing) return;
            AppConfig config = DataManager.LoadConfig();
            config.ShowGuideAtStartup = CbShowGuide.IsChecked ?? false;
            DataManager.SaveConfig(config);
        }

        private void X_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => this.Close();

        /// <summary>
        /// Opens a mailto link with an escaped subject through the shell's default handler; any
        /// failure, such as no registered mail handler, is ignored.
        /// </summary>
        private void BtnEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string subject = Uri.EscapeDataString("inNote Feedback");
                string url = $"mailto:jaldalia@gmail.com?subject={subject}";
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = url, UseShellExecute = true });
            }
            catch { }
        }

        private void ComboLang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection changes made while the constructor applies the saved language.
            if (_isInitializing) return;

            if (ComboLang.SelectedItem is ComboBoxItem item && item.Tag != null)
            {
                // Tag holds the culture name; it is applied to the resources before the config is
                // written, so the UI switches even if saving fails.
                string newLangCulture = item.Tag.ToString()!;

                // Apply language dynamically to MergedDictionaries and WPF components
                LanguageManager.ChangeLanguage(newLangCulture);

                // Save new language configuration
                AppConfig config = DataManager.LoadConfig();
                config.ApplicationLanguage = newLangCulture;
                DataManager.SaveConfig(config);
            }
        }

        /// <summary>
        /// Any exception from the note manager is swallowed, so closing the guide cannot fail
        /// because of note creation.
        /// </summary>
        private void GuideWindow_Closed(object? sender, EventArgs e)
        {
            try
            {
                // Fallback: If no notes exist (e.g. 2nd run after deleting all notes), automatically create one on close
                if (NoteManager.Instance.Notes == null || NoteManager.Instance.Notes.Count == 0)
                {
                    NoteManager.Instance.CreateNewNote();
                }
            }
            catch { }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called only while the left button is down, because it throws otherwise.
            if (e.ChangedButton == MouseButton.Left) this.DragMove();
        }

        /// <summary>
        /// Enter closes the guide, the same way as in the about dialog.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                this.Close();
            }
        }
    }
}
