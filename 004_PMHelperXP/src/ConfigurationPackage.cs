/*
 * Defines the record for one predefined scheme and reads and writes a list of such records as a
 * binary package beside the running executable. SavePackage writes a fixed header and hands the
 * writer to SavePredefinedSchemeList for the records. It then seeks back to patch the real file
 * length into the header. LoadPredefinedSchemeList checks the prefix and that stored length, then
 * parses the records in the same field order. The two methods share only the static path, so the
 * save and load field sequences must stay in step one for one. IsUserPackageExist instead checks
 * the per-user scheme package named by PackagePath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace PMHelperXP
{
	/// <summary>
	/// Read and Write purpose
	/// </summary>
	public struct PackageDataPredefinedScheme
	{
		/// <summary>
		/// LoadPredefinedSchemeList uses this as the dictionary key, so two records with the same
		/// id in one file make the whole load fail.
		/// </summary>
		public int SchemeId;
		public string SchemeName;
		public bool RequirePassword;
		public int DiskOffTime;
		public int StandByTime;
		public int HibernateTime;
		public int DisplayOffTime;
		/// <summary>
		/// Stored on disk as a 32-bit int, so enum values must keep their numbers for existing
		/// packages to read back the same state.
		/// </summary>
		public PowerEnum.Process_Throttle ProcessorState;
		/// <summary>
		/// Every string field must be non-null when saving: BinaryWriter.Write(string) throws on
		/// null, which ends in SavePackage's catch and a false result.
		/// </summary>
		public string SchemeIconNormal_None;
		public string SchemeIconNormal_Mover;
		public string SchemeIconNormal_Mdown;
		public string SchemeIconActive_None;
		public string SchemeIconActive_Mover;
		public string SchemeIconActive_Mdown;
		public string TrayIconNormal;
		public string TrayIconActive;
	}

	/// <summary>
	/// Read and Write purpose
	/// </summary>
	public class ConfigurationDataPackage
	{
		/// <summary>
		/// Resolved once, at type initialization, from the directory of the process's main module,
		/// so the file sits next to the executable rather than in a per-user folder.
		/// </summary>
		public static string configPackagePath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\configx.lpm";
		
		/// <summary>
		/// Save configuration package to std_path
		/// </summary>
		/// <param name="schemeList"></param>
		/// <returns></returns>
		public static bool SavePackage(Dictionary<int, PackageDataPredefinedScheme> schemeList)
		{
			try
			{
				// OpenOrCreate keeps an existing file and writes over it starting at offset 0.
				using (FileStream file = new FileStream(configPackagePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
				{
					BinaryWriter writer = new BinaryWriter(file);

					// write lpm prefix
					byte[] lpmByte = { 0x6C, 0x70, 0x6D };
					writer.Write(lpmByte);

					// write version of package
					int version = 1;
					writer.Write(version);

					// write 64bit initial value
					long initial = 0;
					// Placeholder for the total length; it starts at offset 7 because the prefix
					// takes 3 bytes and the version 4.
					writer.Write(initial);

					SavePredefinedSchemeList(writer, schemeList);

					// write 64bit file size
					writer.Seek(7, SeekOrigin.Begin);
					// Overwrites the placeholder with the final length. For example, an empty list
					// gives 15 header bytes plus a 4-byte count, so 19 is stored, and the loader
					// accepts the file only while it is still 19 bytes long.
					writer.Write(file.Length);

					writer.Close();
					file.Close();
					return true;
				}
			}
			catch
			{
				// Every failure, including a null string field, is reported as an access problem.
				PMHelperCommon.CommonException.FileAccessDeny("configx.lpm", true);
				return false;
			}
		}
		

		/// <summary>
		/// Sub method to save configuration package, Schemes part
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="schemeList"></param>
		private static void SavePredefinedSchemeList(BinaryWriter writer, Dictionary<int, PackageDataPredefinedScheme> schemeList)
		{
			// The count precedes the records and bounds the load loop; records follow in
			// dictionary enumeration order with no separators.
			writer.Write(schemeList.Count);

			foreach (PackageDataPredefinedScheme value in schemeList.Values)
			{
				writer.Write(value.SchemeId);
				writer.Write(value.SchemeName);
				writer.Write(value.RequirePassword);
				writer.Write(value.DiskOffTime);
				writer.Write(value.StandByTime);
				writer.Write(value.HibernateTime);
				writer.Write(value.DisplayOffTime);
				writer.Write((int)value.ProcessorState);
				writer.Write(value.SchemeIconNormal_None);
				writer.Write(value.SchemeIconNormal_Mover);
				writer.Write(value.SchemeIconNormal_Mdown);
				writer.Write(value.SchemeIconActive_None);
				writer.Write(value.SchemeIconActive_Mover);
				writer.Write(value.SchemeIconActive_Mdown);
				writer.Write(value.TrayIconNormal);
				writer.Write(value.TrayIconActive);
			}
		}


		/// <summary>
		/// Read configuration package
		/// </summary>
		/// <returns></returns>
		public static Dictionary<int, PackageDataPredefinedScheme> LoadPredefinedSchemeList()
		{
			Dictionary<int, PackageDataPredefinedScheme> schemeList = new Dictionary<int, PackageDataPredefinedScheme>();
			// A missing file is a normal empty result and is not reported, unlike a file that
			// fails to parse.
			if (!File.Exists(configPackagePath))
			{
				return schemeList;
			}

			try
			{
				using (FileStream file = new FileStream(configPackagePath, FileMode.Open))
				{
					BinaryReader reader = new BinaryReader(file);

					// check lpm prefix
					byte[] lpmByte = reader.ReadBytes(3);
					// A file shorter than 3 bytes yields a shorter array; unless an earlier byte
					// already mismatches, the indexing throws and the catch handles it. A wrong
					// prefix returns an empty list with no report.
					if (lpmByte[0] != 0x6C || lpmByte[1] != 0x70 || lpmByte[2] != 0x6D)
					{
						reader.Close();
						file.Close();

						return schemeList;
					}

					// check package version
					int version = reader.ReadInt32();

					// check package Length
					long currentLength = reader.ReadInt64();
					// A stored length that differs from the actual size, as with a truncated file,
					// returns an empty list without any report.
					if (currentLength != file.Length)
					{
						reader.Close();
						file.Close();

						return schemeList;
					}

					// read scheme
					int count = reader.ReadInt32();

					// If count claims more records than the bytes hold, a read hits end of stream
					// and the catch discards everything read so far.
					for (int i = 0; i < count; i++)
					{
						PackageDataPredefinedScheme schemeItem = new PackageDataPredefinedScheme();
						schemeItem.SchemeId = reader.ReadInt32();
						schemeItem.SchemeName = reader.ReadString();
						schemeItem.RequirePassword = reader.ReadBoolean();						
						schemeItem.DiskOffTime = reader.ReadInt32();
						schemeItem.StandByTime = reader.ReadInt32();
						schemeItem.HibernateTime = reader.ReadInt32();
						schemeItem.DisplayOffTime = reader.ReadInt32();
						schemeItem.ProcessorState = (PowerEnum.Process_Throttle)reader.ReadInt32();
						schemeItem.SchemeIconNormal_None = reader.ReadString();
						schemeItem.SchemeIconNormal_Mover = reader.ReadString();
						schemeItem.SchemeIconNormal_Mdown = reader.ReadString();
						schemeItem.SchemeIconActive_None = reader.ReadString();
						schemeItem.SchemeIconActive_Mover = reader.ReadString();
						schemeItem.SchemeIconActive_Mdown = reader.ReadString();
						schemeItem.TrayIconNormal = reader.ReadString();
						schemeItem.TrayIconActive = reader.ReadString();

						// Add throws on a duplicate id, failing the whole load.
						schemeList.Add(schemeItem.SchemeId, schemeItem);
					}

					reader.Close();
					file.Close();
				}
				return schemeList;
			}
			catch
			{
				// Partial results are dropped, so callers get either a fully parsed list or an
				// empty one plus the FileDestroyed report.
				schemeList.Clear();
				PMHelperCommon.CommonException.FileDestroyed("configx.lpm", true);
				return schemeList;
			}
		}


		/// <summary>
		/// If if user package exist or not
		/// </summary>
		/// <returns></returns>
		public static bool IsUserPackageExist()
		{
			// SchemePackageName begins with a backslash, so plain concatenation gives a path
			// inside SchemePackageFolder.
			return File.Exists(PackagePath.SchemePackageFolder + PackagePath.SchemePackageName);
		}		
	}
}
