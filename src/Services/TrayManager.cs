/*
 * Creates the tray icon whose context menu holds New note, Settings and Exit, wired to
 * NoteManager, a new SettingsWindow and application shutdown. The icon appears only once
 * Initialize runs; Dispose hides and releases it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using inNote.Views;

namespace inNote.Services
{
    /// <summary>
    /// The tray icon and its menu: New note, Settings and Exit, the only way to quit.
    /// </summary>
    public class TrayManager : IDisposable
    {
        public static TrayManager Instance { get; } = new TrayManager();

        private NotifyIcon? _notifyIcon;

        public void Initialize()
        {
            var newNoteItem = new ToolStripMenuItem(string.Empty, null, (s, e) => NoteManager.Instance.CreateNewNote());
            // A fresh SettingsWindow opens on every click.
            var settingsItem = new ToolStripMenuItem(string.Empty, null, (s, e) => new SettingsWindow().Show());
            var exitItem = new ToolStripMenuItem(string.Empty, null, (s, e) => System.Windows.Application.Current.Shutdown());

            var menu = new ContextMenuStrip();
            menu.Items.AddRange(new ToolStripItem[] { newNoteItem, settingsItem, exitItem });
            // Labels are read each time the menu opens, so they follow a language change.
            menu.Opening += (s, e) =>
            {
                newNoteItem.Text = Label("Str_TrayNewNote");
                settingsItem.Text = Label("Str_TraySettings");
                exitItem.Text = Label("Str_TrayExit");
            };

            _notifyIcon = new NotifyIcon
            {
                Icon = SystemIcons.Application,
                Text = "inNote",
                ContextMenuStrip = menu,
                Visible = true
            };
        }

        /// <summary>
        /// Looks the key up in the application's resources, so it reads whichever language
        /// dictionary is merged; a missing key shows the key itself, such as Str_TrayExit.
        /// </summary>
        private static string Label(string key) => System.Windows.Application.Current.TryFindResource(key) as string ?? key;

        public void Dispose()
        {
            if (_notifyIcon == null) return;
            // The icon is hidden before disposal, and the field is cleared so a second Dispose
            // returns at the null check.
            _notifyIcon.Visible = false;
            _notifyIcon.Dispose();
            _notifyIcon = null;
        }
    }
}
