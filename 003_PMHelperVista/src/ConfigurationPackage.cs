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
