/*
 * Sequential, 4-byte-packed mirror of the Win32 POWERBROADCAST_SETTING power-setting notification
 * record.
 */
using System;
using System.Runtime.InteropServices;

namespace VelneTro {
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct POWERBROADCAST_SETTING {
        public Guid PowerSetting;
        public uint DataLength;
        public byte Data;
    }
}
