// Stand-in for LibUsbDotNet (not served here), written from the calls of Fiber.Usb.USB. There is
// no USB stack behind it: no device is ever found, so OpenUsbDevice returns null.
namespace LibUsbDotNet.Main
{
    public class UsbDeviceFinder
    {
        public int Vid { get; }
        public int Pid { get; }

        public UsbDeviceFinder(int vid, int pid)
        {
            Vid = vid;
            Pid = pid;
        }
    }

    public enum ErrorCode
    {
        None = 0,
        IoTimedOut = -7,
        DeviceNotFound = -5
    }

    public enum ReadEndpointID : byte
    {
        Ep01 = 0x81
    }

    public enum WriteEndpointID : byte
    {
        Ep01 = 0x01
    }
}

namespace LibUsbDotNet
{
    using LibUsbDotNet.Main;

    public abstract class UsbDevice
    {
        /// <summary>The device that matches the finder, or null when there is none.</summary>
        public static UsbDevice OpenUsbDevice(UsbDeviceFinder finder)
        {
            return null;
        }

        public abstract UsbEndpointReader OpenEndpointReader(ReadEndpointID id);
        public abstract UsbEndpointWriter OpenEndpointWriter(WriteEndpointID id);
        public abstract bool Close();
    }

    public abstract class UsbEndpointReader
    {
        public abstract ErrorCode Read(byte[] buffer, int timeout, out int transferLength);
    }

    public abstract class UsbEndpointWriter
    {
        public abstract ErrorCode Write(byte[] buffer, int timeout, out int transferLength);
    }
}
