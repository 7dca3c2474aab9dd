using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using Microsoft.Win32;

namespace PMHelperCommon
{
    /// <summary>
    /// What the program knows of this machine: its processor name and its cost for one hour of
    /// full use, kept in the user's application data so that later instances read it back.
    /// </summary>
    public class MachineParameter
    {
        private static string paraFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Evritra\\PwrMgmt";
        private static string paraName = "\\MachinePara.dat";

        private string cpu = string.Empty;
        public string Cpu
        {
            get { return cpu; }
        }

        private double defaultPwrCost = 0;
        public double DefaultPwrCost
        {
            get { return defaultPwrCost; }
        }

        /// <summary>
        /// A default cost that was never stored, or cannot be read, stays 0.
        /// </summary>
        public MachineParameter()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
            {
                object name = key == null ? null : key.GetValue("ProcessorNameString");
                if (name != null)
                {
                    cpu = name.ToString().Trim();
                }
            }
            try
            {
                double.TryParse(File.ReadAllText(paraFolder + paraName), NumberStyles.Float, CultureInfo.InvariantCulture, out defaultPwrCost);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Full use is one hour (3600 s) with main board, processor at its highest clock, display at
        /// full brightness and hard disk running, in the units CyviVioScheme sums its estimate in.
        /// </summary>
        public void UpdateParam()
        {
            HardwarePwrCost pwrCost = new HardwarePwrCost();
            defaultPwrCost = (pwrCost.MainBoard + pwrCost.CpuMax + pwrCost.GetLcdCost(100) + pwrCost.HardDiskIdle) * 3600;
            try
            {
                Directory.CreateDirectory(paraFolder);
                File.WriteAllText(paraFolder + paraName, defaultPwrCost.ToString(CultureInfo.InvariantCulture));
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Power rates of this machine's parts, per second, from ResourceIncluded/HardwarePwrCostPara.xml
    /// in the program's folder. Each hardware type lists entries whose Value is matched against
    /// MachineParameter.Cpu the way ProcessorClock matches it, so an entry with an empty Value
    /// serves every machine and stands last. A missing file leaves every rate at 0.
    /// </summary>
    public class HardwarePwrCost
    {
        private string ParaPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\ResourceIncluded\\HardwarePwrCostPara.xml";

        private double mainBoard;
        public double MainBoard
        {
            get { return mainBoard; }
        }
        private double cpuMax;
        public double CpuMax
        {
            get { return cpuMax; }
        }
        private double cpuMin;
        public double CpuMin
        {
            get { return cpuMin; }
        }
        private double lcdMax;
        private double lcdOff;
        private double hardDiskIdle;
        public double HardDiskIdle
        {
            get { return hardDiskIdle; }
        }
        private double hardDiskSuspend;
        public double HardDiskSuspend
        {
            get { return hardDiskSuspend; }
        }

        public HardwarePwrCost()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(ParaPath);
                string cpu = new MachineParameter().Cpu;
                mainBoard = ReadRate(doc.DocumentElement, "MainBoard", "", "Cost");
                cpuMax = ReadRate(doc.DocumentElement, "CPU", cpu, "Max");
                cpuMin = ReadRate(doc.DocumentElement, "CPU", cpu, "Min");
                lcdMax = ReadRate(doc.DocumentElement, "LCD", "", "Max");
                lcdOff = ReadRate(doc.DocumentElement, "LCD", "", "Off");
                hardDiskIdle = ReadRate(doc.DocumentElement, "HardDisk", "", "Idle");
                hardDiskSuspend = ReadRate(doc.DocumentElement, "HardDisk", "", "Suspend");
            }
            catch
            {
            }
        }

        /// <summary>
        /// brightness is a percent; -1 means the display is off.
        /// </summary>
        public double GetLcdCost(int brightness)
        {
            if (brightness < 0)
            {
                return lcdOff;
            }
            return lcdOff + (lcdMax - lcdOff) * brightness / 100;
        }

        private double ReadRate(XmlElement root, string type, string machineValue, string rateName)
        {
            foreach (XmlNode table in root.ChildNodes)
            {
                if (table.Attributes == null || table.Attributes["type"] == null || table.Attributes["type"].Value != type)
                    continue;
                foreach (XmlNode item in table.ChildNodes)
                {
                    if (item.Attributes != null && item.Attributes["Value"] != null && machineValue.Contains(item.Attributes["Value"].Value))
                    {
                        return double.Parse(item.Attributes[rateName].Value, CultureInfo.InvariantCulture);
                    }
                }
            }
            return 0;
        }
    }
}
