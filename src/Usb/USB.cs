using System;
using System.Threading;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using Fiber.Service;

namespace Fiber.Usb
{
    /// <summary>
    /// Link to the panel over its USB cable (LibUsbDotNet): bulk endpoint 1 both ways; replies are
    /// reassembled from the transfers and handed out one at a time. When the panel goes away (it
    /// restarts), the link waits for it to come back and reports that.
    /// </summary>
    public class USB : ITract
    {
        // Идентификаторы USB прибора
        private const int VendorId = 0x0483;
        private const int ProductId = 0x5740;
        private const int TransferTimeout = 1000;
        private const int ReconnectPause = 2000;

        private UsbDevice device;
        private UsbEndpointReader reader;
        private UsbEndpointWriter writer;
        private readonly FrameQueue frames = new FrameQueue();
        private volatile bool receiving;
        private volatile bool closed;

        public event Action<bool, string> EventEndConnect;

        public void Connect()
        {
            closed = false;
            new Thread(() =>
            {
                if (Open())
                    EventEndConnect?.Invoke(true, "Прибор подключен по USB");
                else
                    EventEndConnect?.Invoke(false, Tract.Instance().NoConnMessage);
            }) { IsBackground = true }.Start();
        }

        private bool Open()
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
            if (device == null) return false;
            reader = device.OpenEndpointReader(ReadEndpointID.Ep01);
            writer = device.OpenEndpointWriter(WriteEndpointID.Ep01);
            new Thread(ReadLoop) { IsBackground = true }.Start();
            return true;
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
            device?.Close();
            device = null;
            while (!closed)
            {
                Thread.Sleep(ReconnectPause);
                if (closed || !Open()) continue;
                EventEndConnect?.Invoke(true, "Связь с прибором восстановлена");
                return;
            }
        }

        public void Close()
        {
            closed = true;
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
