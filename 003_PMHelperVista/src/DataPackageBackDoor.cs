using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace PMHelperVista
{
	/// <summary>
	/// System scheme default parameters
	/// </summary>
	public class SysDefaultPara
	{
		/// <summary>
		/// Read from the folder that holds the running executable, not from the user profile.
		/// </summary>
		public static string configPackagePath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\SysDefaultParamV.lpm";

		/// <summary>
		/// Fewer entries than the 3 standard schemes raise FileDestroyedException, and so does a
		/// file that is missing or cannot be read; a wrong prefix or stored length gives an empty
		/// list.
		/// </summary>
		public static Dictionary<Guid, SysDefaultParaScheme> LoadDefaultSchemeList()
		{
			Dictionary<Guid, SysDefaultParaScheme> schemeList = new Dictionary<Guid, SysDefaultParaScheme>();

			try
			{
				using (BinaryReader reader = DataPackage.OpenPackage(configPackagePath))
				{
					if (reader == null)
					{
						return schemeList;
					}

					// read scheme
					int count = reader.ReadInt32();

					for (int i = 0; i < count; i++)
					{
						SysDefaultParaScheme schemeItem = new SysDefaultParaScheme();
						schemeItem.SchemeId = new Guid(reader.ReadString());
						schemeItem.SchemeName = reader.ReadString();
						schemeItem.RequirePassword = reader.ReadBoolean();
						schemeItem.DiskOffTime = reader.ReadInt32();
						schemeItem.StandByTime = reader.ReadInt32();
						schemeItem.HibernateTime = reader.ReadInt32();
						schemeItem.HibernateEnabled = reader.ReadBoolean();
						schemeItem.DisplayOffTime = reader.ReadInt32();
						schemeItem.ProcessorMax = reader.ReadInt32();
						schemeItem.ProcessorMin = reader.ReadInt32();

						// Add throws on a duplicate id, and the catch then clears the whole list.
						schemeList.Add(schemeItem.SchemeId, schemeItem);
					}
				}
			}
			catch
			{
				schemeList.Clear();
			}

			if (schemeList.Count < 3)
			{
				PMHelperCommon.CommonException.FileDestroyed("SysDefaultParamV.lpm", true);
			}
			return schemeList;
		}

	}

	/// <summary>
	/// API for restore default configuration schemes and delete user-defined schemes
	/// </summary>
	public class SysDefaultParaAction
	{
		/// <summary>
		/// Windows' Balanced scheme, made current after a restore.
		/// </summary>
		private static Guid balancedSchemeId = new Guid("381b4222-f694-41f0-9685-ff5bb260df2e");

		/// <summary>
		/// Rewrites the standard schemes, makes Balanced current, deletes the other schemes and
		/// removes the scheme package. Returns false when the defaults cannot be loaded or when any
		/// step throws.
		/// </summary>
		public static bool RestoreDefaultScheme()
		{
			try
			{
				Dictionary<Guid, SysDefaultParaScheme> schemeList = SysDefaultPara.LoadDefaultSchemeList();
				if (schemeList.Count < 3)
				{
					return false;
				}

				// Repair Windows Scheme
				foreach (Guid id in schemeList.Keys)
				{
					SystemScheme sysScheme = new SystemScheme(id);
					SysDefaultParaScheme para = schemeList[id];

					sysScheme.SchemeName = para.SchemeName;
					sysScheme.DiskTimeout = para.DiskOffTime;
					sysScheme.StandbyTimeout = para.StandByTime;
					sysScheme.HibernateTimeout = para.HibernateTime;
					sysScheme.DisplayTimeout = para.DisplayOffTime;
					sysScheme.WakeupPasswordRequire = para.RequirePassword;
					sysScheme.ProcessorMax = para.ProcessorMax;
					sysScheme.ProcessorMin = para.ProcessorMin;

					// need to create: a missing scheme comes back under its own GUID
					if (sysScheme.SchemeID == Guid.Empty)
					{
						sysScheme.SchemeID = id;
						sysScheme.Create();
					}
					else
					{
						sysScheme.Write();
					}
				}

				// A rewritten current scheme takes its new values when it is made current again.
				CommonSystemScheme.SetCurrentScheme(balancedSchemeId);

				// Delete user-defined scheme; Windows keeps the current one.
				CommonSystemScheme sm = new CommonSystemScheme();
				sm.LoadSchemeList();
				foreach (Guid id in sm.SchemeDictionary.Keys)
				{
					if (!schemeList.ContainsKey(id))
					{
						CommonSystemScheme.DeleteScheme(id);
					}
				}

				// remove scheme package
				File.Delete(new CommonPackageScheme().packagePath);

				return true;
			}
			catch
			{
				return false;
			}
		}
	}

	/// <summary>
	/// API to read and write V package
	/// </summary>
	public class DataPackage
	{
		/// <summary>
		/// File layout of every V package: 3 prefix bytes, a 4-byte version, an 8-byte total length
		/// at offset 7, then the body that writeBody writes.
		/// </summary>
		public static void WritePackage(string packagePath, Action<BinaryWriter> writeBody)
		{
			using (BinaryWriter writer = new BinaryWriter(new FileStream(packagePath, FileMode.Create, FileAccess.ReadWrite)))
			{
				// write lpm prefix
				byte[] lpmByte = { 0x6C, 0x70, 0x6D };
				writer.Write(lpmByte);

				// write version of package
				int version = 1;
				writer.Write(version);

				// write 64bit initial value
				long initial = 0;
				writer.Write(initial);

				writeBody(writer);

				// write 64bit file size
				writer.Seek(7, SeekOrigin.Begin);
				writer.Write(writer.BaseStream.Length);
			}
		}


		/// <summary>
		/// Returns a reader placed at the body, or null, with the file closed, when the prefix or
		/// the stored length does not match.
		/// </summary>
		public static BinaryReader OpenPackage(string packagePath)
		{
			BinaryReader reader = new BinaryReader(new FileStream(packagePath, FileMode.Open, FileAccess.Read));
			try
			{
				// check lpm prefix
				byte[] lpmByte = reader.ReadBytes(3);
				if (lpmByte[0] != 0x6C || lpmByte[1] != 0x70 || lpmByte[2] != 0x6D)
				{
					reader.Close();
					return null;
				}

				// check package version
				int version = reader.ReadInt32();

				// check package Length
				long currentLength = reader.ReadInt64();
				if (currentLength != reader.BaseStream.Length)
				{
					reader.Close();
					return null;
				}
				return reader;
			}
			catch
			{
				// A file too short for its header is closed before the error reaches the caller.
				reader.Close();
				throw;
			}
		}


		public static bool SaveSchemePackage(string packagePath, Dictionary<Guid, PackageDataScheme> schemeList)
		{
			// Guid.Empty marks a scheme that was not found and never reaches the file.
			schemeList.Remove(Guid.Empty);

			try
			{
				WritePackage(packagePath, writer => SaveSchemeList(writer, schemeList));
				return true;
			}
			catch
			{
				PMHelperCommon.CommonException.FileAccessDeny("ytvs.lpm", true);
				return false;
			}
		}


		private static void SaveSchemeList(BinaryWriter writer, Dictionary<Guid, PackageDataScheme> schemeList)
		{
			writer.Write(schemeList.Count);

			foreach (PackageDataScheme value in schemeList.Values)
			{
				writer.Write(value.SchemeId.ToString());
				writer.Write(value.IsPreDefined);
				writer.Write(value.BrightnessNomal);
				writer.Write(value.BrightnessIdle);
				writer.Write(value.MonitorIdleTime);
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


		/// <summary>
		/// A missing file, a wrong prefix or a length that does not match give an empty list; a
		/// file that cannot be read is deleted and raises FileDestroyedException.
		/// </summary>
		public static Dictionary<Guid, PackageDataScheme> LoadSchemeList(string packagePath)
		{
			Dictionary<Guid, PackageDataScheme> schemeList = new Dictionary<Guid, PackageDataScheme>();
			if (!File.Exists(packagePath))
			{
				return schemeList;
			}

			try
			{
				using (BinaryReader reader = OpenPackage(packagePath))
				{
					if (reader == null)
					{
						return schemeList;
					}

					// read scheme
					int count = reader.ReadInt32();

					for (int i = 0; i < count; i++)
					{
						PackageDataScheme schemeItem = new PackageDataScheme();
						schemeItem.SchemeId = new Guid(reader.ReadString());
						schemeItem.IsPreDefined = reader.ReadBoolean();
						schemeItem.BrightnessNomal = reader.ReadInt32();
						schemeItem.BrightnessIdle = reader.ReadInt32();
						schemeItem.MonitorIdleTime = reader.ReadInt32();
						schemeItem.PwrSavingEffect = reader.ReadInt32();
						schemeItem.SchemeIconNormal_None = reader.ReadString();
						schemeItem.SchemeIconNormal_Mover = reader.ReadString();
						schemeItem.SchemeIconNormal_Mdown = reader.ReadString();
						schemeItem.SchemeIconActive_None = reader.ReadString();
						schemeItem.SchemeIconActive_Mover = reader.ReadString();
						schemeItem.SchemeIconActive_Mdown = reader.ReadString();
						schemeItem.TrayIconNormal = reader.ReadString();
						schemeItem.TrayIconActive = reader.ReadString();

						schemeList.Add(schemeItem.SchemeId, schemeItem);
					}
				}

				return schemeList;
			}
			catch
			{
				schemeList.Clear();
				// The file is deleted so the next save starts from scratch.
				File.Delete(packagePath);
				PMHelperCommon.CommonException.FileDestroyed("ytvs.lpm", true);
				return schemeList;
			}
		}
	}

}
