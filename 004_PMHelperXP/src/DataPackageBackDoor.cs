/*
 * Names the per-user package location, stores default system-scheme parameters in a binary file
 * beside the executable, restores system schemes from them and reads and writes the per-user
 * scheme package. Both file formats share one header: a 3-byte prefix, a 32-bit version and a
 * 64-bit total length. The saver patches the length in last, and the loader compares it with the
 * real size before reading a record count and fixed-order records. RestoreDefaultScheme loads the
 * defaults, recreates or rewrites each listed system scheme and switches to scheme 0. It then
 * deletes other schemes with id 6 or above, clears the resume password and removes the package
 * folder. DataPackage serves PackageScheme's read-modify-write cycle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace PMHelperXP
{
	public class PackagePath
	{
		/// <summary>
		/// Resolved once from the current user's application data folder, so each user has a
		/// separate package; RestoreDefaultScheme deletes this whole folder.
		/// </summary>
		public static string SchemePackageFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Evritra\\PwrMgmt";
		/// <summary>
		/// The leading backslash separates folder and file when the two fields are concatenated.
		/// </summary>
		public static string SchemePackageName = @"\ytxs.lpm";
	}

	/// <summary>
	/// System scheme default parameters
	/// </summary>
	public struct SysDefaultParaScheme
	{
		public int SchemeId;
		public string SchemeName;
		public int DiskOffTime;
		public int StandByTime;
		public int HibernateTime;
		public int DisplayOffTime;
	}

	/// <summary>
	/// System scheme default parameters
	/// </summary>
	public class SysDefaultPara
	{
		/// <summary>
		/// Resolved at type initialization from the directory of the process's main module.
		/// </summary>
		public static string configPackagePath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\SysDefaultParamX.lpm";

		public static bool SavePackage(Dictionary<int, SysDefaultParaScheme> schemeList)
		{
			try
			{
				// Same header sequence as the other packages: 3 prefix bytes, the version, then an
				// 8-byte placeholder at offset 7 that is patched once the records are written.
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
					writer.Write(initial);

					SaveDefaultSchemeList(writer, schemeList);

					// write 64bit file size
					writer.Seek(7, SeekOrigin.Begin);
					// With six records the value is 15 header bytes plus the 4-byte count plus
					// each record's bytes, which is file.Length at this point.
					writer.Write(file.Length);

					writer.Close();
					file.Close();
					return true;
				}
			}
			catch
			{
				// Any failure, including a null SchemeName rejected by BinaryWriter.Write(string),
				// is reported as an access problem and returns false.
				PMHelperCommon.CommonException.FileAccessDeny("SysDefaultParamX.lpm", true);
				return false;
			}

		}


		private static void SaveDefaultSchemeList(BinaryWriter writer, Dictionary<int, SysDefaultParaScheme> schemeList)
		{
			// Each record is the id, the name and four 32-bit timeouts in this order, and
			// LoadDefaultSchemeList reads them back in the same order.
			writer.Write(schemeList.Count);

			foreach (SysDefaultParaScheme value in schemeList.Values)
			{
				writer.Write(value.SchemeId);
				writer.Write(value.SchemeName);
				writer.Write(value.DiskOffTime);
				writer.Write(value.StandByTime);
				writer.Write(value.HibernateTime);
				writer.Write(value.DisplayOffTime);
			}
		}


		public static Dictionary<int, SysDefaultParaScheme> LoadDefaultSchemeList()
		{
			Dictionary<int, SysDefaultParaScheme> schemeList = new Dictionary<int, SysDefaultParaScheme>();

			try
			{
				// There is no existence check: a missing file throws here and is reported through
				// the catch as a destroyed file.
				using (FileStream file = new FileStream(configPackagePath, FileMode.Open))
				{
					BinaryReader reader = new BinaryReader(file);

					// check lpm prefix
					byte[] lpmByte = reader.ReadBytes(3);
					if (lpmByte[0] != 0x6C || lpmByte[1] != 0x70 || lpmByte[2] != 0x6D)
					{
						reader.Close();
						file.Close();

						// A bad prefix returns the empty list directly and skips the count check
						// below, so nothing is reported. RestoreDefaultScheme then rejects the
						// list for having fewer than 6 entries.
						return schemeList;
					}

					// check package version
					int version = reader.ReadInt32();

					// check package Length
					long currentLength = reader.ReadInt64();
					if (currentLength != file.Length)
					{
						reader.Close();
						file.Close();

						return schemeList;
					}
					
					// read scheme
					int count = reader.ReadInt32();

					for (int i = 0; i < count; i++)
					{
						SysDefaultParaScheme schemeItem = new SysDefaultParaScheme();
						schemeItem.SchemeId = reader.ReadInt32();
						schemeItem.SchemeName = reader.ReadString();
						schemeItem.DiskOffTime = reader.ReadInt32();
						schemeItem.StandByTime = reader.ReadInt32();
						schemeItem.HibernateTime = reader.ReadInt32();
						schemeItem.DisplayOffTime = reader.ReadInt32();

						// A duplicate id throws and sends the load to the catch, which discards
						// all records.
						schemeList.Add(schemeItem.SchemeId, schemeItem);
					}

					reader.Close();
					file.Close();
				}

				// Fewer than 6 records is reported as a destroyed file, but the partial list is
				// still returned; the caller applies the same threshold.
				if (schemeList.Count < 6)
				{
					PMHelperCommon.CommonException.FileDestroyed("SysDefaultParamX.lpm", true);
				}

				return schemeList;
			}
			catch
			{
				schemeList.Clear();
				PMHelperCommon.CommonException.FileDestroyed("SysDefaultParamX.lpm", true);
				return schemeList;
			}
		}

	}

	/// <summary>
	/// API for restore default configuration schemes and delete user-defined schemes
	/// </summary>
	public class SysDefaultParaAction
	{
		public static bool RestoreDefaultScheme()
		{
			try
			{
				// Check if Recover config file(lpm) exist
				Dictionary<int, SysDefaultParaScheme> schemeList = SysDefaultPara.LoadDefaultSchemeList();
				// Restoration needs at least 6 default schemes; with fewer, nothing is changed and
				// false is returned.
				if (schemeList.Count < 6)
				{
					return false;
				}

				// Repair Windows Scheme
				foreach (int id in schemeList.Keys)
				{
					SystemScheme sysScheme = new SystemScheme(id);
					SysDefaultParaScheme para = schemeList[id];

					// need to create
					if (sysScheme.SchemeID <= -1)
					{
						sysScheme.SchemeID = id;
						sysScheme.SchemeName = para.SchemeName;
						sysScheme.DiskTimeout = para.DiskOffTime;
						sysScheme.StandbyTimeout = para.StandByTime;
						sysScheme.HibernateTimeout = para.HibernateTime;
						sysScheme.DisplayTimeout = para.DisplayOffTime;

						sysScheme.Create();
					}
					else
					{
						sysScheme.SchemeName = para.SchemeName;
						sysScheme.DiskTimeout = para.DiskOffTime;
						sysScheme.StandbyTimeout = para.StandByTime;
						sysScheme.HibernateTimeout = para.HibernateTime;
						sysScheme.DisplayTimeout = para.DisplayOffTime;

						sysScheme.Write();
					}
				}

				// Set current scheme to scheme 0
				CommonSystemScheme.SetCurrentScheme(0);

				// The current id is read back rather than assumed to be 0, so the deletion loop
				// spares whichever scheme is actually active.
				int currScheme = (int)CommonSystemScheme.GetCurrentSchemeId();
				
				// Delete user-defined scheme
				CommonSystemScheme sm = new CommonSystemScheme();
				sm.LoadSchemeList();
				Dictionary<uint, string> currDic = sm.SchemeDictionary;
				foreach (uint id in currDic.Keys)
				{
					// Ids below 6 are the defaults just restored and are kept.
					if (id >= 6)
					{
						SystemScheme sys = new SystemScheme((int)id);
						// Rechecking the constructed SchemeID skips an id that no longer resolves,
						// and the current-scheme test keeps the active scheme from being deleted.
						if (sys.SchemeID >= 6 && currScheme != sys.SchemeID)
						{
							sys.Delete();
						}
					}
				}

				// Remove password				
				CommonSystemScheme.SystemResumePassword(true);

				// remove package folder, if the user ever saved one
				if (Directory.Exists(PackagePath.SchemePackageFolder))
				{
					// The recursive delete removes the per-user package along with anything else
					// in the folder.
					Directory.Delete(PackagePath.SchemePackageFolder, true);
				}

				return true;
			}
			catch
			{
				// A failure at any step returns false without undoing earlier steps, so some
				// schemes may already be rewritten or deleted.
				return false;
			}
		}
	}

	/// <summary>
	/// API to read and write X package, used by admin process
	/// Before using this API, lock admin is recommended
	/// </summary>
	public class DataPackage
	{
		/// <summary>
		/// Removes key -1 from the caller's own dictionary before writing, since -1 marks a
		/// not-found scheme and must not be stored.
		/// </summary>
		public static bool SaveSchemePackage(string packagePath, Dictionary<int, PackageDataScheme> schemeList)
		{
			// first remove invalid item in the case collect from .net 1.1
			schemeList.Remove(-1);

			try
			{
				using (FileStream file = new FileStream(packagePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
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
					writer.Write(initial);

					SaveSchemeList(writer, schemeList);

					// write 64bit file size
					writer.Seek(7, SeekOrigin.Begin);
					// Offset 7 lies just past the 3 prefix bytes and the 4 version bytes; the
					// length written here is what LoadSchemeList compares with the real file size.
					writer.Write(file.Length);

					writer.Close();
					file.Close();
					file.Dispose();

					return true;
				}
			}
			catch
			{
				// Any failure, including a null string field, is reported as an access problem and
				// returns false.
				PMHelperCommon.CommonException.FileAccessDeny("ytxs.lpm", true);
				return false;
			}

		}


		private static void SaveSchemeList(BinaryWriter writer, Dictionary<int, PackageDataScheme> schemeList)
		{
			// The record order is id, two one-byte flags, the 32-bit value, then eight strings;
			// LoadSchemeList must read them in this order.
			writer.Write(schemeList.Count);

			foreach (PackageDataScheme value in schemeList.Values)
			{
				writer.Write(value.SchemeId);
				writer.Write(value.IsPreDefined);
				writer.Write(value.WakeupPasswordRequired);
				writer.Write(value.PwrSavingEffect);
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

		
		public static Dictionary<int, PackageDataScheme> LoadSchemeList(string packagePath)
		{
			Dictionary<int, PackageDataScheme> schemeList = new Dictionary<int, PackageDataScheme>();
			// A missing file is a normal empty result, which is how a user without a saved package
			// starts.
			if (!File.Exists(packagePath))
			{
				return schemeList;
			}

			try
			{
				using (FileStream file = new FileStream(packagePath, FileMode.Open))
				{
					BinaryReader reader = new BinaryReader(file);

					// check lpm prefix
					byte[] lpmByte = reader.ReadBytes(3);
					// A wrong prefix returns an empty list without deleting the file or reporting
					// it.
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
					// A length mismatch also returns an empty list silently, leaving the file in
					// place.
					if (currentLength != file.Length)
					{
						reader.Close();
						file.Close();

						return schemeList;
					}
					
					// read scheme
					int count = reader.ReadInt32();

					for (int i = 0; i < count; i++)
					{
						PackageDataScheme schemeItem = new PackageDataScheme();
						schemeItem.SchemeId = reader.ReadInt32();
						schemeItem.IsPreDefined = reader.ReadBoolean();
						schemeItem.WakeupPasswordRequired = reader.ReadBoolean();
						schemeItem.PwrSavingEffect = reader.ReadInt32();
						schemeItem.SchemeIconNormal_None = reader.ReadString();
						schemeItem.SchemeIconNormal_Mover = reader.ReadString();
						schemeItem.SchemeIconNormal_Mdown = reader.ReadString();
						schemeItem.SchemeIconActive_None = reader.ReadString();
						schemeItem.SchemeIconActive_Mover = reader.ReadString();
						schemeItem.SchemeIconActive_Mdown = reader.ReadString();
						schemeItem.TrayIconNormal = reader.ReadString();
						schemeItem.TrayIconActive = reader.ReadString();

						// A duplicate id throws and sends the load to the catch below.
						schemeList.Add(schemeItem.SchemeId, schemeItem);
					}

					reader.Close();
					file.Close();
					file.Dispose();
				}

				// finally remove any exist scheme id -1 item
				schemeList.Remove(-1);

				// The -1 entry was removed just before returning, so a stored -1 record never
				// reaches callers.
				return schemeList;
			}
			catch
			{
                schemeList.Clear();
				// Unlike the other loaders, this one deletes a package that fails to parse, so the
				// next save starts a fresh file and the earlier entries are lost.
				File.Delete(packagePath);
                PMHelperCommon.CommonException.FileDestroyed("ytxs.lpm", true);
				return schemeList;
			}
		}
	}

}
