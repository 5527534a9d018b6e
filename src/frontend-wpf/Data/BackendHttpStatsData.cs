/*
 * Sequential, 4-byte-packed structs mirroring backend HTTP records: content types, request
 * targets, server software, status codes and user agents, each with a count. Each starts with a
 * magic and version pair.
 */
using System;
using System.Runtime.InteropServices;

namespace frontend_wpf
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendHttpContentType
    {
        public UInt32 magic;
        public UInt32 version;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string contentType;
        public UInt64 count;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendHttpRequestTarget
    {
        public UInt32 magic;
        public UInt32 version;
        public UInt32 count;
        /// <summary>
        /// The ANSI buffers are 1024 and 2048 bytes, so at most 1023 and 2047 characters survive
        /// marshalling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string hostHeaderVal;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string requestTarget;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendHttpServerSoftware
    {
        public UInt32 magic;
        public UInt32 version;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string serverSoftware;
        public UInt64 count;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendHttpStatusCode
    {
        public UInt32 magic;
        public UInt32 version;
        public UInt32 statusCode;
        /// <summary>
        /// Pack = 4 places this 64-bit count at offset 12, directly after statusCode, giving a
        /// 20-byte struct; natural 8-byte alignment would move it to 16 and make the struct 24
        /// bytes.
        /// </summary>
        public UInt64 count;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct BackendHttpUserAgent
    {
        public UInt32 magic;
        public UInt32 version;
        public UInt32 count;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string userAgent;
    };
}
