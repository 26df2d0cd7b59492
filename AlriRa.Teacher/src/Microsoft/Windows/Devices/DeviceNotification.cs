/*
 * Turns Windows device-change broadcasts for chosen interface classes into two static events.
 * Register keeps one message-only HwndSource per interface GUID in a locked, reference-counted
 * dictionary and registers that window with the system for the class. Unregister drops the system
 * registration and the window once the count falls to zero. Every window shares one hook. The hook
 * raises Available or Removed with a null sender and one shared, empty broadcast object, so
 * handlers cannot tell which device or class changed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace Microsoft.Windows.Devices
{
    /// <summary>
    /// 设备接口类
    /// </summary>
    public static class DeviceInterfaces
    {
        /// <summary>
        /// GUID_DEVINTERFACE_USB_DEVICE
        /// </summary>
        public static readonly Guid USBDevice = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
    }

    /// <summary>
    /// 一次设备广播（WM_DEVICECHANGE）
    /// </summary>
    public interface IBroadcast
    {
    }

    /// <summary>
    /// 设备插入与移除的通知：Register 在调用线程上建一个仅消息窗口并向系统注册该设备接口类，
    /// 收到 DBT_DEVICEARRIVAL / DBT_DEVICEREMOVECOMPLETE 时引发 Available / Removed。
    /// 同一接口类注册几次就要注销几次。
    /// </summary>
    public static class DeviceNotification
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;

        /// <summary>
        /// Keyed by interface class GUID, it also serves as the lock for Register and Unregister.
        /// </summary>
        private static readonly Dictionary<Guid, Registration> registrations = new Dictionary<Guid, Registration>();

        public static event EventHandler<IBroadcast> Available;

        public static event EventHandler<IBroadcast> Removed;

        public static void Register(Guid deviceInterface)
        {
            lock (registrations)
            {
                // A repeat Register for the same GUID only raises the count, so the class is
                // registered with the system once.
                if (!registrations.TryGetValue(deviceInterface, out Registration registration))
                {
                    // HWND_MESSAGE (-3) as parent: a message-only window.
                    var source = new HwndSource(new HwndSourceParameters(nameof(DeviceNotification)) { ParentWindow = new IntPtr(-3), WindowStyle = 0 });
                    // The hook is attached before the window is registered, so it is in place for
                    // the first broadcast.
                    source.AddHook(WndProc);
                    var filter = new DEV_BROADCAST_DEVICEINTERFACE { dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE, dbcc_classguid = deviceInterface };
                    // dbcc_size must hold the marshalled size of the filter: 4+4+4+16+2 = 30 bytes
                    // of fields, padded to 32 by 4-byte alignment.
                    filter.dbcc_size = Marshal.SizeOf(filter);
                    IntPtr buffer = Marshal.AllocHGlobal(filter.dbcc_size);
                    try
                    {
                        Marshal.StructureToPtr(filter, buffer, false);
                        // A flags value of 0 makes the recipient a window handle; the returned
                        // handle is kept for UnregisterDeviceNotification.
                        registration = new Registration { Source = source, Handle = RegisterDeviceNotification(source.Handle, buffer, 0) };
                    }
                    finally
                    {
                        // The unmanaged copy of the filter is freed whether or not registration
                        // throws.
                        Marshal.FreeHGlobal(buffer);
                    }
                    registrations.Add(deviceInterface, registration);
                }
                // This count holds the outstanding Register calls for this GUID.
                registration.Count++;
            }
        }

        public static void Unregister(Guid deviceInterface)
        {
            lock (registrations)
            {
                // An unknown GUID, or a call after teardown, does nothing; only the call that
                // brings the count to 0 releases resources.
                if (registrations.TryGetValue(deviceInterface, out Registration registration) && --registration.Count == 0)
                {
                    registrations.Remove(deviceInterface);
                    // The system registration is dropped before the window it targets is
                    // destroyed.
                    UnregisterDeviceNotification(registration.Handle);
                    registration.Source.Dispose();
                }
            }
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                // For WM_DEVICECHANGE, wParam carries the event type; other event types are
                // ignored.
                switch (wParam.ToInt32())
                {
                    case DBT_DEVICEARRIVAL:
                        Available?.Invoke(null, Broadcast.Instance);
                        break;
                    case DBT_DEVICEREMOVECOMPLETE:
                        Removed?.Invoke(null, Broadcast.Instance);
                        break;
                }
            }
            // Returns 0 without setting handled, so default processing of the message still runs.
            return IntPtr.Zero;
        }

        /// <summary>
        /// One per GUID: the window, the system notification handle, and the number of unmatched
        /// Register calls.
        /// </summary>
        private sealed class Registration
        {
            public HwndSource Source;
            public IntPtr Handle;
            public int Count;
        }

        private sealed class Broadcast : IBroadcast
        {
            public static readonly Broadcast Instance = new Broadcast();
        }

        /// <summary>
        /// Mirrors DEV_BROADCAST_DEVICEINTERFACE. dbcc_name is a one-character placeholder for the
        /// variable-length name, which a filter leaves empty.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr notificationFilter, int flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);
    }
}
