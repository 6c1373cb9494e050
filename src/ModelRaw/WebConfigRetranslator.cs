/*
 * Binary layouts for a firmware update target, update progress, firmware file properties, the
 * first page of a firmware image and SNTP settings. Each class is laid out sequentially with Pack
 * = 1, so fields map in declaration order with no padding between them. Fixed-size arrays are
 * marshalled inline at their SizeConst length.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using Fiber.Service;

namespace Fiber.ModelRaw
{
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class FirmwareWebTarget
    {
        public InterfaceType ifaceType;
        public byte ifaceNum = 0;
        public ProtoType updateProto;
        public byte allign;
        public ServerConfig server = new ServerConfig();
        /// <summary>
        /// The initializer length equals SizeConst; a replacement array should keep that length,
        /// since the marshaller sizes the field by SizeConst.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] path = new byte[128];
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class FirmwareUpdateStatus
    {
        public uint bytesDownload;
        public uint bytesTotal;
        public ushort softwareVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] filename = new byte[128];
        public FirmwareLoadStatus status;
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class FwbskProperties
    {
        public uint size;
        public ushort swVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] path = new byte[64];
    }

    /// <summary>
    /// SizeConst counts elements: 503 ushorts, 1006 bytes, so that the page is 1032 bytes; the
    /// attribute and the array length must change together.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class BskFirstPage
    {
        /// <summary>
        /// ID and Compat are private but still occupy their bytes, because marshalling follows all
        /// fields regardless of access.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        byte[] ID = new byte[10];
        ushort Compat;
        public ushort NumPages;
        public ushort PageSize;
        public ushort SoftwareVersion;
        public DevHardVersion HardwareVersion;
        public ushort HardListLength;
        public ushort SoftListLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 503)]
        public ushort[] VersionsList = new ushort[503];
    }

    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class SntpConfig
    {
        public IternetInfCnf server1 = new IternetInfCnf();
        public IternetInfCnf server2 = new IternetInfCnf();
        /// <summary>
        /// Signed bytes allow negative values; the reserve fields keep their bytes in the layout.
        /// </summary>
        public sbyte ObjTimeZone = 0;
        public sbyte SummerTime;
        public sbyte reserve2;
        public sbyte reserve3;
    }
}
