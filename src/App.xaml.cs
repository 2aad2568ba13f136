using System;
using System.Windows;
using System.Xml.Serialization;
using System.Threading;
using System.Diagnostics;
using inNote.Models;
using inNote.Services;
using inNote.Views;

namespace inNote
{
    public partial class App : System.Windows.Application
    {
        private System.Windows.Window _hiddenHotkeyWindow = null!;
        private HotKeyManager _hotKeyManager = null!;

        private static Mutex? _appMutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // 🔒 Single-Instance check using a session-local Mutex
            string mutexName = @"Local\inNote_SingleInstance_Mutex_jaldaLia";
            bool isNewInstance = false;

            try
            {
                // initiallyOwned is true, so this thread owns the mutex only when isNewInstance
                // comes back true. The "Local\" prefix limits the name to the current user
                // session.
                _appMutex = new Mutex(true, mutexName, out isNewInstance);
            }
            catch (UnauthorizedAccessException)
            {
                // The name exists but cannot be opened, so another instance holds it and this one
                // exits.
                Shutdown();
                return;
            }
            catch (Exception)
            {
                // General fallback
                isNewInstance = false;
            }

            // This is also reached after any other creation exception, so a failure ends startup
            // instead of risking a second copy.
            if (!isNewInstance)
            {
                // Another instance is already running. Shut this one down.
                _appMutex?.Dispose();
                Shutdown();
                return;
            }

            // 🔍 Secondary check for processes of the same name in the current session
            try
            {
                Process currentProcess = Process.GetCurrentProcess();
                // The result includes this process, so a count above 1 means another copy is
                // running in the same session.
                Process[] procs = Process.GetProcessesByName("inNote");
                int sameSessionCount = 0;
                foreach (Process p in procs)
                {
                    if (p.SessionId == currentProcess.SessionId)
                    {
                        sameSessionCount++;
                    }
                }

                if (sameSessionCount > 1)
                {
                    // More than one process of the same name found in our session. Shutdown.
                    _appMutex?.Dispose();
                    Shutdown();
                    return;
                }
            }
            catch
            {
                // Fallback: If error occurs during process enumeration, proceed safely with mutex only.
            }

            // Immediately prevent shutdown when first window (hotkey window) closes
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // 1. Load Language First
            AppConfig config = DataManager.LoadConfig();
            // The language is empty only before the first save, so system detection runs once and
            // its result is persisted.
            if (string.IsNullOrEmpty(config.ApplicationLanguage))
            {
                config.ApplicationLanguage = LanguageManager.DetectSystemLanguage();
                DataManager.SaveConfig(config);
            }
            LanguageManager.ChangeLanguage(config.ApplicationLanguage);

            // 2. Initialize Autostart
            try
            {
                // A failure to set autostart must not stop startup, so it is ignored.
                StartupManager.SetAutostart(config.StartWithWindows);
            }
            catch { }

            // 3. Initialize System Tray
            TrayManager.Instance.Initialize();

            // 4. HIDDEN HOTKEY WINDOW: Create an invisible window to compute HWND and register Ctrl+Alt+H
            // BEFORE showing the guide or any other UI window!
            _hiddenHotkeyWindow = new System.Windows.Window
            {
                Width = 0,
                Height = 0,
                WindowStyle = System.Windows.WindowStyle.None,
                ShowInTaskbar = false,
                Opacity = 0
            };

            // The HWND exists only from SourceInitialized on, and registration needs it. If the
            // handle is zero, _hotKeyManager stays null, which is why exit uses "?.".
            _hiddenHotkeyWindow.SourceInitialized += (s, ev) =>
            {
                var hwnd = new System.Windows.Interop.WindowInteropHelper(_hiddenHotkeyWindow).Handle;
                if (hwnd != IntPtr.Zero)
                {
                    _hotKeyManager = new HotKeyManager();
                    _hotKeyManager.Register(hwnd);
                    _hotKeyManager.HotKeyPressed += () =>
                    {
                        NoteManager.Instance.CreateNewNote();
                    };
                }
            };

            // Show then Hide creates the handle without leaving a visible window. This must run
            // before the guide, because ShowDialog blocks until the guide closes.
            _hiddenHotkeyWindow.Show(); // Force HWND creation
            _hiddenHotkeyWindow.Hide(); // Hide immediately

            // 5. Show Guide on first launch
            if (config.ShowGuideAtStartup)
            {
                GuideWindow guide = new GuideWindow();
                // This blocks, so saved notes open and the update check starts only after the
                // guide is closed.
                guide.ShowDialog();
            }

            // 6. Load Saved Notes
            foreach (NoteModel n in NoteManager.Instance.Notes)
            {
                NoteManager.Instance.OpenNoteWindow(n);
            }

            // 7. Check for Updates Silently
            UpdateService.CheckForUpdatesAsync();

            // 8. App Exit Cleanup
            Exit += App_Exit;
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            _hotKeyManager?.Unregister();
            _hiddenHotkeyWindow?.Close();
            TrayManager.Instance.Dispose();

            // Release and dispose mutex properly so new instances can start next time
            if (_appMutex != null)
            {
                try
                {
                    // ReleaseMutex throws when the calling thread does not own the mutex. Exit
                    // runs on the UI thread that created it.
                    _appMutex.ReleaseMutex();
                }
                catch
                {
                    // Already released or not owned
                }
                _appMutex.Dispose();
            }
        }
    }
}
