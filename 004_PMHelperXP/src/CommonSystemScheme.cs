/*
 * Wraps the legacy powrprof scheme calls declared in PowerMethod. An instance keeps a dictionary
 * from scheme index to name. LoadSchemeList refills that dictionary through an enumeration
 * callback. ReadScheme checks the dictionary, then reads a scheme's POWER_POLICY into an unmanaged
 * buffer and marshals it back. The static members each act on one scheme id: reading or setting
 * the active scheme, deleting it, and reading or writing its processor throttle policy; two more
 * start powercfg.exe to turn hibernation on or to set the resume password option.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PMHelperCommon;

namespace PMHelperXP
{
    public class CommonSystemScheme
    {

        /// <summary>
        /// Keyed by the index the enumeration reports; Dictionary.Add throws on a repeated key, so
        /// LoadSchemeList clears the dictionary before each enumeration.
        /// </summary>
        private Dictionary<UInt32, string> schemeDictionary = new Dictionary<UInt32, string>();
        public Dictionary<UInt32, string> SchemeDictionary
        {
            get { return schemeDictionary; }
        }
        public CommonSystemScheme()
        {
        }
        public void LoadSchemeList()
        {
            schemeDictionary.Clear();
            // EnumPwrSchemes calls ChangePwrSchemesEnum once per scheme while it runs; the 0 comes
            // back to the callback as lParam and is not used there.
            PowerMethod.EnumPwrSchemes(
                ChangePwrSchemesEnum, 0);
        }
        private Boolean ChangePwrSchemesEnum(UInt32 uiIndex, UInt32 dwName, String sName, UInt32 dwDesc, String sDesc, IntPtr pp, UInt32 lParam)
        {
            schemeDictionary.Add(uiIndex, sName);
            // Returning true lets the enumeration go on to the next scheme; false would end it
            // early.
            return true;
        }

        //获取当前电源计划
        public static UInt32 GetCurrentSchemeId()
        {
            UInt32 uiActive = 0;
            // Gives the active index when the call succeeds and 0 when it fails.
            if (PowerMethod.GetActivePwrScheme(ref uiActive))
            {
                return uiActive;
            }
            return 0;
        }
        public static Boolean SetCurrentScheme(Int32 schemeId)
        {
            // Unchecked cast: a negative id such as -1 becomes 4294967295.
            UInt32 uiId = (UInt32)schemeId;
            bool bRet = PowerMethod.SetActivePwrScheme(uiId, IntPtr.Zero, IntPtr.Zero);
            return bRet;
        }
        //读取电源计划
        public  PowerStructure.POWER_POLICY ReadScheme(UInt32 uid, ref bool readResult)
        {
            PowerStructure.POWER_POLICY pwrPolicy = new PowerStructure.POWER_POLICY();
            // The list is reloaded here. An id not among the current schemes returns a default
            // POWER_POLICY with readResult false, and no read is attempted.
            this.LoadSchemeList();
            if (!schemeDictionary.ContainsKey(uid))
            {
                readResult = false;
                return pwrPolicy;
            }
            IntPtr ptrData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PowerStructure.POWER_POLICY)));
            try
            {
                readResult = PowerMethod.ReadPwrScheme(uid, ptrData);
                // The buffer is marshaled whatever ReadPwrScheme returned, so callers must go by
                // readResult; the finally frees the buffer even if marshaling throws.
                pwrPolicy = (PowerStructure.POWER_POLICY)Marshal.PtrToStructure(ptrData, typeof(PowerStructure.POWER_POLICY));
            }
            finally
            {
                Marshal.FreeHGlobal(ptrData);
            }
            return pwrPolicy;
        }

        public static bool DeleteScheme(Int32 schemeId)
        {
            return PowerMethod.DeletePwrScheme((UInt32)schemeId);
        }


        public static PowerEnum.Process_Throttle GetProcessorState(Int32 schemeId)
        {
            PowerStructure.MACHINE_PROCESSOR_POWER_POLICY mpro;
            // This import returns nonzero on success. On failure the adaptive throttle is reported
            // as if it had been read, and only the AC policy's value is ever returned.
            if (PowerMethod.ReadProcessorPwrScheme((UInt32)schemeId, out mpro) == 0)
            {
                return PowerEnum.Process_Throttle.PO_THROTTLE_ADAPTIVE;
            }
            return (PowerEnum.Process_Throttle)mpro.ProcessorPolicyAc.DynamicThrottle;

        }

        public static Boolean SetProcessorState(Int32 schemeId, PowerEnum.Process_Throttle state)
        {
            PowerStructure.MACHINE_PROCESSOR_POWER_POLICY mpro;
            // Read first so the rest of the processor policy is written back unchanged; the same
            // throttle then goes to both AC and DC.
            if (PowerMethod.ReadProcessorPwrScheme((UInt32)schemeId, out mpro) == 0)
            {
                return false;
            }
            mpro.ProcessorPolicyAc.DynamicThrottle = (Byte)state;
            mpro.ProcessorPolicyDc.DynamicThrottle = (Byte)state;
            return PowerMethod.WriteProcessorPwrScheme((UInt32)schemeId, ref mpro) != 0;
        }


        public static PowerStructure.MACHINE_PROCESSOR_POWER_POLICY GetProcessorScheme(Int32 schemeId)
        {
            PowerStructure.MACHINE_PROCESSOR_POWER_POLICY mpro = new PowerStructure.MACHINE_PROCESSOR_POWER_POLICY();
            //只是读取，不用做特殊判断，当失败时因为在前面读取时已经判断过
            UInt32 ret = PowerMethod.ReadProcessorPwrScheme((UInt32)schemeId, out mpro);
            return mpro;
        }
        public static Boolean WriteProcessorScheme(Int32 schemeId, PowerStructure.MACHINE_PROCESSOR_POWER_POLICY mpro)
        {
            UInt32 ret = PowerMethod.WriteProcessorPwrScheme((UInt32)schemeId, ref mpro);
            Boolean result = ret != 0 ? true : false;
            return result;
        }


        /*以下部分为外部功能模块调用代码*/
        /*当系统现行计划禁用休眠并且所有计划全部禁用时调用
         */
        public static void EnableHibernation()
        {
            try
            {
                new System.Diagnostics.ProcessStartInfo();
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                // Starts powercfg without waiting for it to exit; any exception from starting it
                // is swallowed.
                process.StartInfo.FileName = "powercfg.exe";
                process.StartInfo.Arguments = "/hibernate on";
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.Start();
            }
            catch
            {
            }
        }
        /*当切换计划时，processor state存在有单独存储的话，交流模式下一般为adpative而电池模式下一般为constant
         * 同时是否允许唤醒时需要密码，和普通的/XP下的可以是不一样的，所以需要单独管理
         * 
         */

        //该子进程包含另一进程
        public static void SystemResumePassword(Boolean req)
        {
            new System.Diagnostics.ProcessStartInfo();
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = "powercfg.exe";
            // req chooses on or off. The process is not awaited and, unlike EnableHibernation, a
            // failure to start is not caught.
            if (req)
            {
                process.StartInfo.Arguments = "/g on /option:resumepassword";
            }
            else
            {
                process.StartInfo.Arguments = "/g off /option:resumepassword";
            }
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            process.Start();
        }
    }
}
