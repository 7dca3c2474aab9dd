using System;
using System.Collections.Generic;

namespace PMHelperVista
{
	/// <summary>
	/// Configuration utility class
	/// </summary>
	public class ConfigrationCommonAction
	{
		/// <summary>
		/// Gives the predefined schemes their names, icons and predefined mark each time it runs.
		/// Their settings are taken only the first time, while a scheme or its package record is
		/// missing, so the user's later edits are kept. A predefined scheme that is missing is created.
		/// </summary>
		/// <returns></returns>
		public static bool ApplyPredefinedScheme()
		{
			try
			{
				Dictionary<Guid, PackageDataPredefinedScheme> currList = ConfigurationDataPackage.LoadPredefinedSchemeList();
				if (currList.Count == 0)
				{
					return false;
				}

				foreach (Guid id in currList.Keys)
				{
					CyviVioScheme scheme = new CyviVioScheme(id);
					PackageDataPredefinedScheme data = currList[id];
					bool isFirstTime = scheme.SchemeId == Guid.Empty || scheme.ExtendedScheme.SchemeId == Guid.Empty;

					scheme.InternalScheme.SchemeName = data.SchemeName;
					if (isFirstTime)
					{
						scheme.InternalScheme.DiskTimeout = data.DiskOffTime;
						scheme.InternalScheme.DisplayTimeout = data.DisplayOffTime;
						scheme.InternalScheme.HibernateTimeout = data.HibernateTime;
						scheme.InternalScheme.StandbyTimeout = data.StandByTime;
						scheme.InternalScheme.WakeupPasswordRequire = data.RequirePassword;
						scheme.InternalScheme.ProcessorMax = data.ProcessorMax;
						scheme.InternalScheme.ProcessorMin = data.ProcessorMin;

						scheme.ExtendedScheme.SchemeId = id;
						scheme.ExtendedScheme.BrightnessNomal = data.BrightnessNomal;
						scheme.ExtendedScheme.BrightnessIdle = data.BrightnessIdle;
						scheme.ExtendedScheme.MonitorIdleTime = data.MonitorIdleTime;
					}

					scheme.ExtendedScheme.SchemeIconNormal_None = data.SchemeIconNormal_None;
					scheme.ExtendedScheme.SchemeIconNormal_Mover = data.SchemeIconNormal_Mover;
					scheme.ExtendedScheme.SchemeIconNormal_Mdown = data.SchemeIconNormal_Mdown;
					scheme.ExtendedScheme.SchemeIconActive_None = data.SchemeIconActive_None;
					scheme.ExtendedScheme.SchemeIconActive_Mover = data.SchemeIconActive_Mover;
					scheme.ExtendedScheme.SchemeIconActive_Mdown = data.SchemeIconActive_Mdown;
					scheme.ExtendedScheme.TrayIconNormal = data.TrayIconNormal;
					scheme.ExtendedScheme.TrayIconActive = data.TrayIconActive;
					scheme.ExtendedScheme.IsPreDefined = true;

					// need to create new: the scheme comes back under its own GUID
					if (scheme.SchemeId == Guid.Empty)
					{
						scheme.InternalScheme.SchemeID = id;
						scheme.Create();
					}
					else
					{
						scheme.Write();
					}
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Get schemeItem from configv.lpm by scheme id => used by UI to reset a predefined scheme
		/// </summary>
		/// <param name="schemeId"></param>
		/// <returns></returns>
		public static PackageDataPredefinedScheme GetPreDefinedScheme(Guid schemeId)
		{
			// Returns a default struct with SchemeId Guid.Empty when the id is absent; callers must
			// check the id before using the other fields.
			PackageDataPredefinedScheme schemeItem = new PackageDataPredefinedScheme();
			
			if (!ConfigurationDataPackage.LoadPredefinedSchemeList().TryGetValue(schemeId, out schemeItem))
			{
				schemeItem.SchemeId = Guid.Empty;
			}

			return schemeItem;
		}
	}
}
