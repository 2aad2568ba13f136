/*
 * Turns autostart on or off by writing or deleting an inNote value under the current user's Run
 * key, and reports it as on whenever that value exists.
 */
using System;
using Microsoft.Win32;

namespace inNote.Services
{
    /// <summary>
    /// Starts the program with Windows through the current user's Run key.
    /// </summary>
    public static class StartupManager
    {
        private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string ValueName = "inNote";

        public static void SetAutostart(bool enable)
        {
            using RegistryKey? key = Registry.CurrentUser.OpenSubKey(RunKeyPath, true);
            if (key == null) return;

            // The path is quoted so a folder name with spaces still runs as one command; deleting
            // passes false so an absent value throws nothing.
            if (enable)
                key.SetValue(ValueName, $"\"{Environment.ProcessPath}\"");
            else
                key.DeleteValue(ValueName, false);
        }

        public static bool IsAutostartEnabled()
        {
            using RegistryKey? key = Registry.CurrentUser.OpenSubKey(RunKeyPath);
            return key?.GetValue(ValueName) != null;
        }
    }
}
