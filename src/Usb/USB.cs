using System;
using System.Threading;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using Fiber.Service;

namespace Fiber.Usb
{
    /// <summary>
    /// Link to the panel over its USB cable (LibUsbDotNet): bulk endpoint 1 both ways; replies are
    /// reassembled from the transfers and handed out one at a time.
    /// </summary>
    public class USB : ITract
    {
        // Идентификаторы USB прибора
        private const int VendorId = 0x0483;
        private const int ProductId = 0x5740;
        private const int TransferTimeout = 1000;

        private UsbDevice device;
        private UsbEndpointReader reader;
        private UsbEndpointWriter writer;
        private readonly FrameQueue frames = new FrameQueue();
        private volatile bool receiving;

        public event Action<bool, string> EventEndConnect;

        public void Connect()
        {
            new Thread(() =>
            {
                try
                {
                    device = UsbDevice.OpenUsbDevice(new UsbDeviceFinder(VendorId, ProductId));
                }
                catch (Exception ex)
                {
                    Log.Err(ex);
                    device = null;
                }
                if (device == null)
                {
                    EventEndConnect?.Invoke(false, Tract.Instance().NoConnMessage);
                    return;
                }
                reader = device.OpenEndpointReader(ReadEndpointID.Ep01);
                writer = device.OpenEndpointWriter(WriteEndpointID.Ep01);
                new Thread(ReadLoop) { IsBackground = true }.Start();
                EventEndConnect?.Invoke(true, "Прибор подключен по USB");
            }) { IsBackground = true }.Start();
        }

        private void ReadLoop()
        {
            var buffer = new byte[1100];
            while (device != null)
            {
                ErrorCode ec = reader.Read(buffer, TransferTimeout, out int count);
                if (ec != ErrorCode.None && ec != ErrorCode.IoTimedOut) break;
                if (receiving && count > 0) frames.Append(buffer, count);
            }
            Close();
        }

        public void Close()
        {
            receiving = false;
            device?.Close();
            device = null;
        }

        public bool CheckConnect()
        {
            return device != null;
        }

        public void EventStart()
        {
            frames.Clear();
            receiving = true;
        }

        public void EventStop()
        {
            receiving = false;
        }

        public bool Write(byte[] buf)
        {
            if (device == null) return false;
            return writer.Write(buf, TransferTimeout, out int count) == ErrorCode.None && count == buf.Length;
        }

        /// <summary>Reading a reply through GetData is what takes it.</summary>
        public bool DataAvailable
        {
            get => frames.Available;
            set { }
        }

        public byte[] GetData
        {
            get => frames.Take();
            set => frames.Put(value);
        }
    }
}
