/*
 * Carries frames for the FrameLink base over the panel's USB device, found by vendor and product
 * id. Open opens bulk endpoint 1 for reading and writing, then starts a background thread that
 * reads with a one-second timeout and hands every non-empty read to Received. Any read error other
 * than a timeout ends that thread, which closes the device and calls Reopen. Close clears device,
 * and the loop condition ends the thread.
 */
using System;
using System.Threading;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using Fiber.Service;

namespace Fiber.Usb
{
    /// <summary>
    /// Link to the panel over its USB cable (LibUsbDotNet): bulk endpoint 1 both ways. When the
    /// panel goes away (it restarts), the link waits for it to come back.
    /// </summary>
    public class USB : FrameLink
    {
        // Идентификаторы USB прибора
        private const int VendorId = 0x0483;
        private const int ProductId = 0x5740;
        /// <summary>
        /// Milliseconds, used for both reads and writes.
        /// </summary>
        private const int TransferTimeout = 1000;

        private UsbDevice device;
        private UsbEndpointReader reader;
        private UsbEndpointWriter writer;

        protected override string ConnectedMessage => "Прибор подключен по USB";
        protected override string FailedMessage => Tract.Instance().NoConnMessage;

        protected override bool Open()
        {
            try
            {
                // A failed open, by exception or by no match, leaves device null and Open returns
                // false.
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
                // A timeout just means the panel sent nothing, so the loop wakes at least once a
                // second to re-check device.
                if (ec != ErrorCode.None && ec != ErrorCode.IoTimedOut) break;
                if (count > 0) Received(buffer, count);
            }
            // device may already be null here if Close ran on another thread.
            device?.Close();
            device = null;
            Reopen();
        }

        public override void Close()
        {
            closed = true;
            EventStop();
            device?.Close();
            device = null;
        }

        public override bool CheckConnect()
        {
            return device != null;
        }

        public override bool Write(byte[] buf)
        {
            if (device == null) return false;
            // A short write counts as a failure, even when the error code is None.
            return writer.Write(buf, TransferTimeout, out int count) == ErrorCode.None && count == buf.Length;
        }
    }
}
