// Stand-in for LibUsbDotNet (not served here): see UsbDevice.cs.
namespace LibUsbDotNet.LibUsb
{
}

namespace LibUsbDotNet.Descriptors
{
}
