/*
 * Turns a window's WM_DEVICECHANGE messages into two plain events. Register asks Windows for USB
 * device-interface notifications for the window handle given to the constructor, then adds WndProc
 * as a hook on that window's HwndSource. WndProc raises DeviceAttached or DeviceRemoved according
 * to the wParam code. UnRegister drops the notification handle and the hook, so it belongs after
 * Register.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace UsbClassLib
{
    /// <summary>
    /// Raises DeviceAttached and DeviceRemoved when Windows tells a window that a USB device has
    /// arrived or has been removed.
    /// </summary>
    public class UsbDetect
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;

        // Device interface class of USB devices (GUID_DEVINTERFACE_USB_DEVICE).
        private static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");

        private readonly IntPtr m_windowHandle;
        /// <summary>
        /// Holds the handle returned by RegisterDeviceNotification, which UnRegister needs; it is
        /// set back to zero there.
        /// </summary>
        private IntPtr m_notificationHandle;

        public event EventHandler DeviceAttached;
        public event EventHandler DeviceRemoved;

        public UsbDetect(IntPtr windowHandle)
        {
            m_windowHandle = windowHandle;
        }

        /// <summary>
        /// Asks for the USB device notifications of the window and hooks its messages.
        /// </summary>
        public void Register()
        {
            DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE();
            // This is the size as marshalled: three ints (12 bytes), the Guid (16 bytes) and
            // dbcc_name (2 bytes), padded to 32.
            filter.dbcc_size = Marshal.SizeOf(typeof(DEV_BROADCAST_DEVICEINTERFACE));
            filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            filter.dbcc_classguid = GUID_DEVINTERFACE_USB_DEVICE;

            m_notificationHandle = RegisterDeviceNotification(m_windowHandle, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE);
            HwndSource.FromHwnd(m_windowHandle).AddHook(WndProc);
        }

        /// <summary>
        /// Undoes Register.
        /// </summary>
        public void UnRegister()
        {
            UnregisterDeviceNotification(m_notificationHandle);
            m_notificationHandle = IntPtr.Zero;

            HwndSource source = HwndSource.FromHwnd(m_windowHandle);
            if (source != null)
            {
                // A new delegate made from the same method on the same instance compares equal, so
                // this removes the hook that Register added.
                source.RemoveHook(WndProc);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                // lParam is never read, so any arrival or removal message the window gets raises
                // an event, and the events carry no device details.
                switch (wParam.ToInt32())
                {
                    case DBT_DEVICEARRIVAL:
                        DeviceAttached?.Invoke(this, EventArgs.Empty);
                        break;

                    case DBT_DEVICEREMOVECOMPLETE:
                        DeviceRemoved?.Invoke(this, EventArgs.Empty);
                        break;
                }
            }

            // handled stays false and the result is zero, so the message still goes on to the
            // window's other hooks and to its own procedure.
            return IntPtr.Zero;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE notificationFilter, int flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);
    }
}
