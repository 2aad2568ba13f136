/*
 * Hooks a WPF window's message handling and asks Windows for a system-wide Ctrl+Alt+H, turning
 * each matching WM_HOTKEY message into HotKeyPressed. Register must run before any press is
 * reported, and Unregister removes both the hook and the registration for the stored handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace inNote.Services
{
    /// <summary>
    /// Registers Ctrl+Alt+H for a window and raises HotKeyPressed when Windows reports it.
    /// </summary>
    public class HotKeyManager
    {
        /// <summary>
        /// Only has to match across RegisterHotKey, UnregisterHotKey and the wParam check in
        /// WndProc.
        /// </summary>
        private const int HotKeyId = 0x4E01;
        private const int WM_HOTKEY = 0x0312;
        private const uint MOD_ALT = 0x0001;
        private const uint MOD_CONTROL = 0x0002;
        private const uint VK_H = 0x48;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        private IntPtr _hwnd;
        private HwndSource? _source;

        public event Action? HotKeyPressed;

        public void Register(IntPtr hwnd)
        {
            _hwnd = hwnd;
            _source = HwndSource.FromHwnd(hwnd);
            _source?.AddHook(WndProc);
            RegisterHotKey(hwnd, HotKeyId, MOD_CONTROL | MOD_ALT, VK_H);
        }

        public void Unregister()
        {
            _source?.RemoveHook(WndProc);
            UnregisterHotKey(_hwnd, HotKeyId);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY && wParam.ToInt32() == HotKeyId)
            {
                HotKeyPressed?.Invoke();
                // Marks the message handled so later hooks and the window's default processing
                // skip it.
                handled = true;
            }
            return IntPtr.Zero;
        }
    }
}
