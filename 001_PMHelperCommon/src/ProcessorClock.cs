/*
 * Reads the first processor's current and highest clock in MHz once, at construction, from the
 * Windows power information call, with the buffer sized by the processor count from GetSystemInfo.
 * It then looks up a lowest clock in an XML settings file next to the executable. That lookup goes
 * from the root to a child whose type attribute is contained in "CPU", then to that child's child
 * whose Value attribute is contained in the Cpu string of a new MachineParameter, and reads the
 * last child's text. The properties only hold these results, so CurrentClock is a snapshot and is
 * never refreshed.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;

namespace PMHelperCommon
{
    public class ProcessorClock
    {
        /// <summary>
        /// minClock ends up either as a settings value strictly below maxClock or as maxClock *
        /// 0.05 truncated; the file value is compared with maxClock as if it were in the same unit.
        /// </summary>
        private int currentClock;
        private int maxClock;
        private int minClock;

        /// <summary>
        /// Resolved per instance from the directory of the running process's main module, not the
        /// working directory, so the settings file must sit in a ResourceIncluded folder beside the
        /// executable.
        /// </summary>
        private string ParaPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\\\ResourceIncluded\\\\HardwarePwrCostPara.xml";

        /// <summary>
        /// The setters let callers overwrite the measured values; nothing here validates them or
        /// keeps MinClock below MaxClock.
        /// </summary>
        public int CurrentClock
        {
            get { return currentClock; }
            set { currentClock = value; }
        }
        public int MaxClock
        {
            get { return maxClock; }
            set { maxClock = value; }
        }
        public int MinClock
        {
            get { return minClock; }
            set { minClock = value; }
        }

        /// <summary>
        /// 获取处理器的相关信息
        /// </summary>
        public ProcessorClock()
        {
            // Any failure here, including a missing settings file, is swallowed; the lowest clock
            // then falls back to five percent of the highest clock read so far.
            try
            {
                // Logical processor count from GetSystemInfo; it picks the case below and so the
                // buffer size.
                int nProcessorNumber = GetProcessorNumber();
                // The output buffer must hold one PROCESSOR_POWER_INFORMATION per processor; a
                // smaller buffer makes the call fail. Counts other than 1, 2, 3, 4 and 6 get a
                // buffer sized from the count.
                switch (nProcessorNumber)
                {
                    // With one processor the buffer holds exactly one entry, so it is read
                    // directly as PROCESSOR_POWER_INFORMATION.
                    case 1:
                        IntPtr usProcessorInfo387 = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(PROCESSOR_POWER_INFORMATION)));
                        NativeMethod.CallNtPowerInformation((uint)POWER_INFORMATION_LEVEL.ProcessorInformation, IntPtr.Zero, 0, usProcessorInfo387, (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(PROCESSOR_POWER_INFORMATION)));
                        PROCESSOR_POWER_INFORMATION sProcessorInfo387 = (PROCESSOR_POWER_INFORMATION)System.Runtime.InteropServices.Marshal.PtrToStructure(usProcessorInfo387, typeof(PROCESSOR_POWER_INFORMATION));
                        currentClock = (int)sProcessorInfo387.CurrentMhz;
                        maxClock = (int)sProcessorInfo387.MaxMhz;
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(usProcessorInfo387);
                        break;
                    case 2:
                        IntPtr usProcessorInfo1 = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(Processor_Info2)));
                        NativeMethod.CallNtPowerInformation((uint)POWER_INFORMATION_LEVEL.ProcessorInformation, IntPtr.Zero, 0, usProcessorInfo1, (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Processor_Info2)));
                        Processor_Info2 sProcessorInfo1 = (Processor_Info2)System.Runtime.InteropServices.Marshal.PtrToStructure(usProcessorInfo1, typeof(Processor_Info2));
                        // Only the entry for the first processor is used; the other entries are
                        // read back but only give the call room to write them.
                        currentClock = (int)sProcessorInfo1.pp[0].CurrentMhz;
                        maxClock = (int)sProcessorInfo1.pp[0].MaxMhz;
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(usProcessorInfo1);
                        break;
                    case 3:
                        IntPtr usProcessorInfo2 = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(Processor_Info3)));
                        NativeMethod.CallNtPowerInformation((uint)POWER_INFORMATION_LEVEL.ProcessorInformation, IntPtr.Zero, 0, usProcessorInfo2, (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Processor_Info3)));
                        Processor_Info3 sProcessorInfo2 = (Processor_Info3)System.Runtime.InteropServices.Marshal.PtrToStructure(usProcessorInfo2, typeof(Processor_Info3));
                        currentClock = (int)sProcessorInfo2.pp[0].CurrentMhz;
                        maxClock = (int)sProcessorInfo2.pp[0].MaxMhz;
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(usProcessorInfo2);
                        break;
                    case 4:
                        IntPtr usProcessorInfo3 = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(Processor_Info4)));
                        NativeMethod.CallNtPowerInformation((uint)POWER_INFORMATION_LEVEL.ProcessorInformation, IntPtr.Zero, 0, usProcessorInfo3, (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Processor_Info4)));
                        Processor_Info4 sProcessorInfo3 = (Processor_Info4)System.Runtime.InteropServices.Marshal.PtrToStructure(usProcessorInfo3, typeof(Processor_Info4));
                        currentClock = (int)sProcessorInfo3.pp[0].CurrentMhz;
                        maxClock = (int)sProcessorInfo3.pp[0].MaxMhz;
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(usProcessorInfo3);
                        break;
                    // Five processors share the six-entry struct, which leaves the sixth entry of
                    // the buffer unread.
                    case 5:
                    case 6:
                        IntPtr usProcessorInfo4 = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(typeof(Processor_Info6)));
                        NativeMethod.CallNtPowerInformation((uint)POWER_INFORMATION_LEVEL.ProcessorInformation, IntPtr.Zero, 0, usProcessorInfo4, (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Processor_Info6)));
                        Processor_Info6 sProcessorInfo4 = (Processor_Info6)System.Runtime.InteropServices.Marshal.PtrToStructure(usProcessorInfo4, typeof(Processor_Info6));
                        currentClock = (int)sProcessorInfo4.pp[0].CurrentMhz;
                        maxClock = (int)sProcessorInfo4.pp[0].MaxMhz;
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(usProcessorInfo4);
                        break;
                    default:
                        // Example: 8 processors give 8 * 24 = 192 bytes; only the first 24-byte
                        // entry is copied out with PtrToStructure.
                        int nBufferSize = nProcessorNumber * System.Runtime.InteropServices.Marshal.SizeOf(typeof(PROCESSOR_POWER_INFORMATION));
                        IntPtr usProcessorInfoN = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(nBufferSize);
                        NativeMethod.CallNtPowerInformation((uint)POWER_INFORMATION_LEVEL.ProcessorInformation, IntPtr.Zero, 0, usProcessorInfoN, (uint)nBufferSize);
                        PROCESSOR_POWER_INFORMATION sProcessorInfoN = (PROCESSOR_POWER_INFORMATION)System.Runtime.InteropServices.Marshal.PtrToStructure(usProcessorInfoN, typeof(PROCESSOR_POWER_INFORMATION));
                        currentClock = (int)sProcessorInfoN.CurrentMhz;
                        maxClock = (int)sProcessorInfoN.MaxMhz;
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(usProcessorInfoN);
                        break;
                }

                #region find min clock
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs or entities referenced by the file are not
                // fetched while loading.
                doc.XmlResolver = null;
                doc.Load(ParaPath);
                MachineParameter para = new MachineParameter();
                XmlElement root = doc.DocumentElement;
                XmlNode tableNodeCpu, tableNodeValueCpu;
                // A root with no child whose type attribute is a substring of "CPU" falls to the
                // else branch and the default.
                if (GetChildNodeByAttribute(root, "type", "CPU", out tableNodeCpu))
                {
                    //no select current machine,use default value
                    if (!GetChildNodeByAttribute(tableNodeCpu, "Value", para.Cpu, out tableNodeValueCpu))
                    {
                        // Example: a maxClock of 2400 gives 120 here; the cast truncates toward
                        // zero.
                        minClock = (int)(maxClock * 0.05);
                        return;
                    }
                    // A matched Value node with no children has no text to parse.
                    if (tableNodeValueCpu.LastChild == null)
                    {
                        minClock = (int)(maxClock * 0.05);
                        return;
                    }
                    // TryParse overwrites this starting value even on failure, where it sets 0, so
                    // the starting value is never used.
                    int minVal = (int)(maxClock * 0.05);
                    // Only the last child's text counts, and anything int.TryParse rejects, such
                    // as "800.5", falls back to the default.
                    if (!int.TryParse(tableNodeValueCpu.LastChild.InnerText, out minVal))
                    {
                        minClock = (int)(maxClock * 0.05);
                        return;
                    }
                    // The file value must be strictly below maxClock: with maxClock 2400, 800 is
                    // kept, while 2400 or 3000 fall back to 120.
                    if (minVal >= maxClock)
                    {
                        minClock = (int)(maxClock * 0.05);
                        return;
                    }
                    minClock = minVal;
                }
                else
                {
                    minClock = (int)(maxClock * 0.05);
                }
                #endregion
            }
            catch
            {
                // If the exception came before maxClock was set, maxClock is still 0, so minClock
                // becomes 0, and currentClock stays 0 as well.
                minClock = (int)(maxClock * 0.05);
            }
        }

        /// <summary>
        /// Returns the first child whose attribute value is contained in attrValue, not equal to
        /// it, so a short attribute such as an empty one matches many strings. Children without
        /// the attribute, such as comments, are skipped.
        /// </summary>
        private bool GetChildNodeByAttribute(XmlNode parentNode, string attrKey, string attrValue, out XmlNode childNode)
        {
            // The out value starts as the parent, so it is not null on a false return; callers
            // must check the return value rather than the out value.
            childNode = parentNode;
            if (!parentNode.HasChildNodes)
                return false;
            try
            {
                foreach (XmlNode node in parentNode.ChildNodes)
                {
                    // Example: with attrValue "CPU", attribute values "CPU", "C" or "PU" all
                    // match, while "cpu" does not, because Contains is case-sensitive.
                    if (node.Attributes != null && node.Attributes[attrKey] != null && attrValue.Contains(node.Attributes[attrKey].Value))
                    {
                        childNode = node;
                        return true;
                    }
                }
            }
            catch { return false; }
            return false;
        }

        private int GetProcessorNumber()
        {
            SYSTEM_INFO sInfo;
            // Only dwNumberOfProcessors is read from the filled structure; its value directly
            // chooses the buffer case in the constructor.
            NativeMethod.GetSystemInfo(out sInfo);
            return (int)sInfo.dwNumberOfProcessors;
        }
    }
}
