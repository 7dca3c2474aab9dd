/*
 * Defines the stored plan record, its enums and the binary plan package format. SavePlanPackage
 * writes a 3-byte signature, an Int32 version of 1 and an Int64 length placeholder, then the plan
 * count and each plan's fields in a fixed order. It then goes back to fill in the real file
 * length. LoadPlanList reads the same layout, returning an empty dictionary when the file is
 * missing, the signature differs or the stored length does not match. Both methods drop any entry
 * keyed by Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PMHelperCommon;
namespace PMHelperPlan
{
    /// <summary>
    /// This is a value type, so dictionary entries are copies. Changing a retrieved value does not
    /// change the stored one.
    /// </summary>
    public struct PackageDataPlan
    {
        public Guid PlanId;
        public string PlanName;
        public bool IsEnabled;
        public PlanAction PlanActionType;
        public string PlanActionContent;
        public Frequency PlanFrequency;
        public string PlanExecuteDate;
        public DateTime PlanExcuteTime;
        public DateTime LastExcuteTime;
        public int NotifyTime;
        public int NotifyTimeTemp;
        public DateTime PlanCancelDate;
    }
    /// <summary>
    /// Enum values are written to the file as Int32. Reordering members changes the meaning of
    /// existing files.
    /// </summary>
    public enum PlanAction
    {
        ShutDown,
        Hibernate,
        ActivateScheme
    }

    public enum Frequency
    {
        EveryDay,
        EveryWeek,
        SpecialDate
    }
    public class DataPackage
    {
        /// <summary>
        /// The Guid.Empty entry is removed from the caller's own dictionary, not from a copy.
        /// </summary>
        public static bool SavePlanPackage(string packagePath, Dictionary<Guid, PackageDataPlan> planList)
        {
            planList.Remove(Guid.Empty);
            try
            {
                using (FileStream fs = new FileStream(packagePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    BinaryWriter writer = new BinaryWriter(fs);

                    writer.Write(new byte[] { 0x6c, 0x70, 0x6d });   //文件头“lpm”
                    int version = 1;                                 //文件版本为1
                    writer.Write(version);                          
                    // This 8-byte placeholder sits at offset 7 and is overwritten once the total
                    // length is known.
                    writer.Write((Int64)0);     //文件大小

                    SavePlanList(writer, planList);
                    // Offset 7 is the 3 signature bytes plus the 4-byte version.
                    writer.Seek(7, SeekOrigin.Begin);
                    writer.Write((Int64)fs.Length);
                    writer.Close();
                    fs.Close();
                }
                return true;
            }
            catch
            {
                // On any write failure, the file name is passed to CommonException.FileAccessDeny
                // and the method returns false.
                CommonException.FileAccessDeny("ytvp.lpm", true);
                return false;
            }
        }

        /// <summary>
        /// The field order here must match LoadPlanList exactly. Ids are written as text, and times
        /// use culture-dependent ToString.
        /// </summary>
        private static void SavePlanList(BinaryWriter writer, Dictionary<Guid, PackageDataPlan> planList)
        {
            writer.Write(planList.Count);             //计划总数
            foreach (PackageDataPlan dataplan in planList.Values)
            {
                writer.Write(dataplan.PlanId.ToString());
                writer.Write(dataplan.PlanName);
                writer.Write(dataplan.IsEnabled);
                writer.Write((int)dataplan.PlanActionType);
                writer.Write(dataplan.PlanActionContent);               //计划属性
                writer.Write((int)dataplan.PlanFrequency);
                writer.Write(dataplan.PlanExecuteDate);
                writer.Write(dataplan.PlanExcuteTime.ToString());
                writer.Write(dataplan.LastExcuteTime.ToString());     //计划属性

                // Only the date is stored, so PlanCancelDate reads back as midnight of that day.
                writer.Write(dataplan.PlanCancelDate.ToShortDateString());
                writer.Write(dataplan.NotifyTime);
                writer.Write(dataplan.NotifyTimeTemp);
            }
        }

        public static Dictionary<Guid, PackageDataPlan> LoadPlanList(string packagePath)
        {
            Dictionary<Guid, PackageDataPlan> ytPlanList = new Dictionary<Guid, PackageDataPlan>();
            if (!File.Exists(packagePath))
            {
                return ytPlanList;
            }
            try
            {
                using (FileStream fs = new FileStream(packagePath, FileMode.Open))
                {
                    BinaryReader reader = new BinaryReader(fs);

                    byte[] bytes_DataPackage = reader.ReadBytes(3);
                    // A file shorter than 3 bytes makes this indexing throw. That lands in the
                    // catch block and yields an empty list.
                    if ((bytes_DataPackage[0] != 0x6c) || (bytes_DataPackage[1] != 0x70) || (bytes_DataPackage[2] != 0x6d))
                    {
                        reader.Close();
                        fs.Close();
                        return ytPlanList;
                    }
                    // The version is read to advance the stream but is not checked.
                    int version = reader.ReadInt32();
                    Int64 fileSize = reader.ReadInt64();
                    if (fileSize != fs.Length)
                    {
                        reader.Close();
                        fs.Close();
                        return ytPlanList;
                    }
                    int planAmount = reader.ReadInt32();
                    for (int i = 0; i < planAmount; i++)
                    {
                        PackageDataPlan dataPlan = new PackageDataPlan();
                        dataPlan.PlanId = new Guid(reader.ReadString());
                        dataPlan.PlanName = reader.ReadString();
                        dataPlan.IsEnabled = reader.ReadBoolean();
                        dataPlan.PlanActionType = (PlanAction)reader.ReadInt32();
                        dataPlan.PlanActionContent = reader.ReadString();
                        dataPlan.PlanFrequency = (Frequency)reader.ReadInt32();
                        dataPlan.PlanExecuteDate = reader.ReadString();
                        // If parsing fails, TryParse leaves the field at DateTime.MinValue instead
                        // of throwing.
                        DateTime.TryParse(reader.ReadString(), out dataPlan.PlanExcuteTime);
                        DateTime.TryParse(reader.ReadString(), out dataPlan.LastExcuteTime);
                        DateTime.TryParse(reader.ReadString(), out dataPlan.PlanCancelDate);
                        dataPlan.NotifyTime = reader.ReadInt32();
                        dataPlan.NotifyTimeTemp = reader.ReadInt32();
                        // A duplicate id makes Add throw, and the catch block then discards every
                        // plan read so far.
                        ytPlanList.Add(dataPlan.PlanId, dataPlan);
                    }
                }
            }
            catch
            {
                // A single bad record empties the whole result, and the file is reported through
                // CommonException.FileDestroyed.
                ytPlanList.Clear();
                CommonException.FileDestroyed("ytvp.lpm", false);
            }
            ytPlanList.Remove(Guid.Empty);
            return ytPlanList;
        }
    }
}
