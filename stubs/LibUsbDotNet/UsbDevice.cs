// Stand-in for the LibUsbDotNet library, which no package registry serves. It holds only the members that
// 001's DataLinkUSB2 calls and does the real work through libusb-1.0 (Debian package libusb-1.0-0) by P/Invoke:
// open by vendor and product id, set the configuration, claim and release the interface, bulk write and read with
// a timeout, close, exit and the last error's text. The device notifier never fires.
using System;
using System.Runtime.InteropServices;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
    internal static class NativeMethods
    {
        private const string Library = "libusb-1.0";

        static NativeMethods()
        {
            // Debian's runtime package ships the library only under its versioned name; elsewhere the usual probing applies.
            NativeLibrary.SetDllImportResolver(typeof(NativeMethods).Assembly, (name, assembly, path) =>
                name == Library && NativeLibrary.TryLoad("libusb-1.0.so.0", out IntPtr handle) ? handle : IntPtr.Zero);
        }

        [DllImport(Library)] internal static extern int libusb_init(out IntPtr context);
        [DllImport(Library)] internal static extern void libusb_exit(IntPtr context);
        [DllImport(Library)] internal static extern IntPtr libusb_open_device_with_vid_pid(IntPtr context, ushort vendorId, ushort productId);
        [DllImport(Library)] internal static extern void libusb_close(IntPtr handle);
        [DllImport(Library)] internal static extern int libusb_set_configuration(IntPtr handle, int configuration);
        [DllImport(Library)] internal static extern int libusb_claim_interface(IntPtr handle, int interfaceNumber);
        [DllImport(Library)] internal static extern int libusb_release_interface(IntPtr handle, int interfaceNumber);
        [DllImport(Library)] internal static extern int libusb_bulk_transfer(IntPtr handle, byte endpoint, byte[] data, int length, out int transferred, uint timeout);
        [DllImport(Library)] internal static extern IntPtr libusb_strerror(int errorCode);
    }

    /// <summary>Result of a transfer.</summary>
    public enum ErrorCode
    {
        None = 0,
        IoTimedOut = -7,
        Error = -99
    }

    /// <summary>A USB device opened through libusb.</summary>
    public abstract class UsbDevice
    {
        private static IntPtr context;

        private static int lastErrorNumber;

        public static string LastErrorString =>
            lastErrorNumber == 0 ? string.Empty : Marshal.PtrToStringAnsi(NativeMethods.libusb_strerror(lastErrorNumber));

        public static int LastErrorNumber => lastErrorNumber;

        internal IntPtr Handle { get; set; }

        public bool IsOpen => this.Handle != IntPtr.Zero;

        /// <summary>Opens the first device with the finder's vendor and product id; null when none is attached.</summary>
        public static UsbDevice OpenUsbDevice(UsbDeviceFinder finder)
        {
            if (context == IntPtr.Zero && !Check(NativeMethods.libusb_init(out context)))
            {
                return null;
            }

            var handle = NativeMethods.libusb_open_device_with_vid_pid(context, (ushort)finder.Vid, (ushort)finder.Pid);
            return handle == IntPtr.Zero ? null : new LibUsbDevice { Handle = handle };
        }

        public static void Exit()
        {
            if (context != IntPtr.Zero)
            {
                NativeMethods.libusb_exit(context);
                context = IntPtr.Zero;
            }
        }

        public bool Close()
        {
            if (this.Handle == IntPtr.Zero)
            {
                return false;
            }

            NativeMethods.libusb_close(this.Handle);
            this.Handle = IntPtr.Zero;
            return true;
        }

        public UsbEndpointWriter OpenEndpointWriter(WriteEndpointID endpoint) => new UsbEndpointWriter(this, (byte)endpoint);

        public UsbEndpointReader OpenEndpointReader(ReadEndpointID endpoint) => new UsbEndpointReader(this, (byte)endpoint);

        internal static bool Check(int result)
        {
            lastErrorNumber = result < 0 ? result : 0;
            return result >= 0;
        }
    }

    /// <summary>A whole device, whose configuration and interface are chosen before use.</summary>
    public interface IUsbDevice
    {
        bool SetConfiguration(byte config);

        bool ClaimInterface(int interfaceID);

        bool ReleaseInterface(int interfaceID);

        bool Close();
    }

    internal sealed class LibUsbDevice : UsbDevice, IUsbDevice
    {
        public bool SetConfiguration(byte config) => Check(NativeMethods.libusb_set_configuration(this.Handle, config));

        public bool ClaimInterface(int interfaceID) => Check(NativeMethods.libusb_claim_interface(this.Handle, interfaceID));

        public bool ReleaseInterface(int interfaceID) => Check(NativeMethods.libusb_release_interface(this.Handle, interfaceID));
    }

    /// <summary>The address of an endpoint.</summary>
    public class UsbEndpointInfo
    {
        public byte EndpointAddress { get; internal set; }
    }

    /// <summary>A bulk endpoint of an open device.</summary>
    public abstract class UsbEndpointBase : IDisposable
    {
        private readonly UsbDevice device;

        protected UsbEndpointBase(UsbDevice device, byte endpoint)
        {
            this.device = device;
            this.EndpointInfo = new UsbEndpointInfo { EndpointAddress = endpoint };
        }

        public UsbEndpointInfo EndpointInfo { get; }

        public bool IsDisposed { get; private set; }

        public void Dispose() => this.IsDisposed = true;

        protected ErrorCode Transfer(byte[] buffer, int timeout, out int transferLength)
        {
            transferLength = 0;
            if (this.IsDisposed || !this.device.IsOpen)
            {
                return ErrorCode.Error;
            }

            int result = NativeMethods.libusb_bulk_transfer(this.device.Handle, this.EndpointInfo.EndpointAddress, buffer, buffer.Length, out transferLength, (uint)Math.Max(timeout, 0));
            UsbDevice.Check(result);
            return result == 0 ? ErrorCode.None : result == (int)ErrorCode.IoTimedOut ? ErrorCode.IoTimedOut : ErrorCode.Error;
        }
    }

    public class UsbEndpointWriter : UsbEndpointBase
    {
        internal UsbEndpointWriter(UsbDevice device, byte endpoint) : base(device, endpoint)
        {
        }

        public ErrorCode Write(byte[] buffer, int timeout, out int transferLength) => this.Transfer(buffer, timeout, out transferLength);
    }

    public class UsbEndpointReader : UsbEndpointBase
    {
        internal UsbEndpointReader(UsbDevice device, byte endpoint) : base(device, endpoint)
        {
        }

        public ErrorCode Read(byte[] buffer, int timeout, out int transferLength) => this.Transfer(buffer, timeout, out transferLength);

        /// <summary>Drops what the device has already sent.</summary>
        public void Flush()
        {
            var buffer = new byte[512];
            while (this.Transfer(buffer, 1, out int length) == ErrorCode.None && length > 0)
            {
            }
        }
    }
}

namespace LibUsbDotNet.Main
{
    /// <summary>Finds a device by vendor and product id.</summary>
    public class UsbDeviceFinder
    {
        public UsbDeviceFinder(int vid, int pid)
        {
            this.Vid = vid;
            this.Pid = pid;
        }

        public int Vid { get; }

        public int Pid { get; }
    }

    public enum ReadEndpointID : byte
    {
        Ep01 = 0x81
    }

    public enum WriteEndpointID : byte
    {
        Ep02 = 0x02
    }
}

namespace LibUsbDotNet.DeviceNotify
{
    public enum EventType
    {
        DeviceArrival,
        DeviceRemoveComplete
    }

    /// <summary>The ids of the device an event is about.</summary>
    public class UsbDeviceNotifyInfo
    {
        public int IdVendor { get; set; }

        public int IdProduct { get; set; }
    }

    public class DeviceNotifyEventArgs : EventArgs
    {
        public EventType EventType { get; set; }

        public UsbDeviceNotifyInfo Device { get; set; }
    }

    public interface IDeviceNotifier
    {
        event EventHandler<DeviceNotifyEventArgs> OnDeviceNotify;
    }

    /// <summary>Hands out a notifier that never fires: this stand-in watches no hot-plug events.</summary>
    public static class DeviceNotifier
    {
        public static IDeviceNotifier OpenDeviceNotifier() => new SilentNotifier();

        private sealed class SilentNotifier : IDeviceNotifier
        {
            public event EventHandler<DeviceNotifyEventArgs> OnDeviceNotify
            {
                add { }
                remove { }
            }
        }
    }
}
