using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace PMHelperVista
{
    /// <summary>
    /// Wrapper over the powrprof calls. An instance holds the GUID-to-name list from its last
    /// LoadSchemeList.
    /// </summary>
    public class CommonSystemScheme
    {

        private Dictionary<Guid, string> schemeDictionary = new Dictionary<Guid, string>();
        public Dictionary<Guid, string> SchemeDictionary
        {
            get { return schemeDictionary; }
        }
        public CommonSystemScheme()
        {
        }
        /// <summary>
        /// Clears the list first so a reload mirrors the current schemes.
        /// </summary>
        public void LoadSchemeList()
        {
            schemeDictionary.Clear();
            uint index = 0;
            Guid schemeId = Guid.Empty;
            uint size = (uint)Marshal.SizeOf(typeof(Guid));
            while (PowerMethod.PowerEnumerate(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, PowerMethod.ACCESS_SCHEME, index, ref schemeId, ref size) == 0)
            {
                schemeDictionary.Add(schemeId, ReadSchemeName(schemeId));
                index++;
            }
        }

        //获取当前电源计划
        public static Guid GetCurrentSchemeId()
        {
            // Guid.Empty is returned when the query fails.
            IntPtr ptrActive;
            if (PowerMethod.PowerGetActiveScheme(IntPtr.Zero, out ptrActive) != 0)
            {
                return Guid.Empty;
            }
            Guid activeId = (Guid)Marshal.PtrToStructure(ptrActive, typeof(Guid));
            Marshal.FreeHGlobal(ptrActive);
            return activeId;
        }
        public static Boolean SetCurrentScheme(Guid schemeId)
        {
            return PowerMethod.PowerSetActiveScheme(IntPtr.Zero, ref schemeId) == 0;
        }

        /// <summary>
        /// Returns an empty name when the scheme cannot be read.
        /// </summary>
        public static string ReadSchemeName(Guid schemeId)
        {
            uint size = 0;
            if (PowerMethod.PowerReadFriendlyName(IntPtr.Zero, ref schemeId, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref size) != 0)
            {
                return "";
            }
            IntPtr ptrName = Marshal.AllocHGlobal((int)size);
            try
            {
                if (PowerMethod.PowerReadFriendlyName(IntPtr.Zero, ref schemeId, IntPtr.Zero, IntPtr.Zero, ptrName, ref size) != 0)
                {
                    return "";
                }
                return Marshal.PtrToStringUni(ptrName);
            }
            finally
            {
                Marshal.FreeHGlobal(ptrName);
            }
        }

        public static Boolean WriteSchemeName(Guid schemeId, string name)
        {
            // The name is written with its terminating zero.
            byte[] buffer = Encoding.Unicode.GetBytes(name + "\0");
            return PowerMethod.PowerWriteFriendlyName(IntPtr.Zero, ref schemeId, IntPtr.Zero, IntPtr.Zero, buffer, (uint)buffer.Length) == 0;
        }

        /// <summary>
        /// Reads the AC value only; a failed read gives 0.
        /// </summary>
        public static Int32 ReadValue(Guid schemeId, Guid subGroup, Guid setting)
        {
            uint value = 0;
            if (PowerMethod.PowerReadACValueIndex(IntPtr.Zero, ref schemeId, ref subGroup, ref setting, out value) != 0)
            {
                return 0;
            }
            return (Int32)value;
        }

        /// <summary>
        /// Writes the AC value only.
        /// </summary>
        public static Boolean WriteValue(Guid schemeId, Guid subGroup, Guid setting, Int32 value)
        {
            return PowerMethod.PowerWriteACValueIndex(IntPtr.Zero, ref schemeId, ref subGroup, ref setting, (uint)value) == 0;
        }

        /// <summary>
        /// Copies a scheme under newId, or under a GUID Windows makes when newId is Guid.Empty.
        /// Returns the copy's GUID, or Guid.Empty when the copy fails.
        /// </summary>
        public static Guid DuplicateScheme(Guid sourceId, Guid newId)
        {
            IntPtr ptrNew = IntPtr.Zero;
            if (newId != Guid.Empty)
            {
                ptrNew = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                Marshal.StructureToPtr(newId, ptrNew, false);
            }
            uint ret = PowerMethod.PowerDuplicateScheme(IntPtr.Zero, ref sourceId, ref ptrNew);
            if (ptrNew == IntPtr.Zero)
            {
                return Guid.Empty;
            }
            newId = (Guid)Marshal.PtrToStructure(ptrNew, typeof(Guid));
            Marshal.FreeHGlobal(ptrNew);
            return ret == 0 ? newId : Guid.Empty;
        }

        public static bool DeleteScheme(Guid schemeId)
        {
            return PowerMethod.PowerDeleteScheme(IntPtr.Zero, ref schemeId) == 0;
        }
    }
}
