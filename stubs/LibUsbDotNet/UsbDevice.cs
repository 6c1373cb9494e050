// Stand-in for LibUsbDotNet (not served here), written from the calls of Fiber.Usb.USB. There is
// no USB stack behind it. The "device" is the panel stand-in's USB link (stubs/PanelServer) on
// 127.0.0.1 at the port that the environment variable USB_STANDIN_PORT names; the endpoints move
// the bytes over that connection. With the variable unset no device is found, and OpenUsbDevice
// returns null.
using System;
using System.Net;
using System.Net.Sockets;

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
        private const string PortVariable = "USB_STANDIN_PORT";

        /// <summary>The device that matches the finder, or null when there is none.</summary>
        public static UsbDevice OpenUsbDevice(UsbDeviceFinder finder)
        {
            if (!int.TryParse(Environment.GetEnvironmentVariable(PortVariable), out int port)) return null;
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(IPAddress.Loopback, port);
                return new LinkedDevice(socket);
            }
            catch (SocketException)
            {
                socket.Close();
                return null;
            }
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

    /// <summary>Both endpoints on one connection; a closed or lost connection is a lost device.</summary>
    internal class LinkedDevice : UsbDevice
    {
        private readonly Socket socket;

        public LinkedDevice(Socket socket)
        {
            this.socket = socket;
        }

        public override UsbEndpointReader OpenEndpointReader(ReadEndpointID id) => new Reader { Device = this };
        public override UsbEndpointWriter OpenEndpointWriter(WriteEndpointID id) => new Writer { Device = this };

        public override bool Close()
        {
            socket.Close();
            return true;
        }

        /// <summary>io gives the bytes moved, or -1 when nothing came within the time-out</summary>
        private ErrorCode Transfer(Func<int> io, out int transferLength)
        {
            try
            {
                transferLength = io();
                if (transferLength >= 0) return transferLength > 0 ? ErrorCode.None : ErrorCode.DeviceNotFound;
                transferLength = 0;
                return ErrorCode.IoTimedOut;
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
                transferLength = 0;
                return ErrorCode.DeviceNotFound;
            }
        }

        private class Reader : UsbEndpointReader
        {
            public LinkedDevice Device;

            public override ErrorCode Read(byte[] buffer, int timeout, out int transferLength)
            {
                Socket socket = Device.socket;
                return Device.Transfer(() => socket.Poll(timeout * 1000, SelectMode.SelectRead) ? socket.Receive(buffer) : -1, out transferLength);
            }
        }

        private class Writer : UsbEndpointWriter
        {
            public LinkedDevice Device;

            public override ErrorCode Write(byte[] buffer, int timeout, out int transferLength)
            {
                Socket socket = Device.socket;
                return Device.Transfer(() =>
                {
                    socket.SendTimeout = timeout;
                    return socket.Send(buffer);
                }, out transferLength);
            }
        }
    }
}
