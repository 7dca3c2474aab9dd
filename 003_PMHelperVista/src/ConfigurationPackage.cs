using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace PMHelperVista
{
	/// <summary>
	/// Read and Write purpose
	/// </summary>
	public class ConfigurationDataPackage
	{
		public static string configPackagePath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\configv.lpm";
		
		/// <summary>
		/// Save configuration package to std_path
		/// </summary>
		/// <param name="schemeList"></param>
		/// <returns></returns>
		public static bool SavePackage(Dictionary<Guid, PackageDataPredefinedScheme> schemeList)
		{
			try
			{
				DataPackage.WritePackage(configPackagePath, writer => SavePredefinedSchemeList(writer, schemeList));
				return true;
			}
			catch
			{
				PMHelperCommon.CommonException.FileAccessDeny("configv.lpm", true);
				return false;
			}
		}
		

		/// <summary>
		/// Sub method to save configuration package, Schemes part
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="schemeList"></param>
		private static void SavePredefinedSchemeList(BinaryWriter writer, Dictionary<Guid, PackageDataPredefinedScheme> schemeList)
		{
			writer.Write(schemeList.Count);

			foreach (PackageDataPredefinedScheme value in schemeList.Values)
			{
				writer.Write(value.SchemeId.ToString());
				writer.Write(value.SchemeName);
				writer.Write(value.RequirePassword);
				writer.Write(value.DiskOffTime);
				writer.Write(value.StandByTime);
				writer.Write(value.HibernateTime);
				writer.Write(value.DisplayOffTime);
				writer.Write(value.BrightnessNomal);
				writer.Write(value.BrightnessIdle);
				writer.Write(value.MonitorIdleTime);
				writer.Write(value.ProcessorMax);
				writer.Write(value.ProcessorMin);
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
		/// Read configuration package; a missing file, a wrong prefix or a length that does not
		/// match give an empty list, a file that cannot be read raises FileDestroyedException.
		/// </summary>
		/// <returns></returns>
		public static Dictionary<Guid, PackageDataPredefinedScheme> LoadPredefinedSchemeList()
		{
			Dictionary<Guid, PackageDataPredefinedScheme> schemeList = new Dictionary<Guid, PackageDataPredefinedScheme>();
			if (!File.Exists(configPackagePath))
			{
				return schemeList;
			}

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
						PackageDataPredefinedScheme schemeItem = new PackageDataPredefinedScheme();
						schemeItem.SchemeId = new Guid(reader.ReadString());
						schemeItem.SchemeName = reader.ReadString();
						schemeItem.RequirePassword = reader.ReadBoolean();
						schemeItem.DiskOffTime = reader.ReadInt32();
						schemeItem.StandByTime = reader.ReadInt32();
						schemeItem.HibernateTime = reader.ReadInt32();
						schemeItem.DisplayOffTime = reader.ReadInt32();
						schemeItem.BrightnessNomal = reader.ReadInt32();
						schemeItem.BrightnessIdle = reader.ReadInt32();
						schemeItem.MonitorIdleTime = reader.ReadInt32();
						schemeItem.ProcessorMax = reader.ReadInt32();
						schemeItem.ProcessorMin = reader.ReadInt32();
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
				PMHelperCommon.CommonException.FileDestroyed("configv.lpm", true);
				return schemeList;
			}
		}
	}
}
