using System.Collections.Generic;

namespace PMHelperXP
{
	/// <summary>
	/// Configuration utility class
	/// </summary>
	public class ConfigrationCommonAction
	{
		/// <summary>
		/// This one should invoked only once when admin starts(check package existance and if is the first time ndertook)
		/// </summary>
		/// <param name="isFirstTime"></param>
		/// <returns></returns>
		public static bool ApplyPredefinedScheme(bool isFirstTime)
		{
			try
			{
				Dictionary<int, PackageDataPredefinedScheme> currList = ConfigurationDataPackage.LoadPredefinedSchemeList();
				if (currList.Count == 0)
				{
					return false;
				}

				foreach (int id in currList.Keys)
				{
					CyviVioScheme scheme = new CyviVioScheme(id);
					PackageDataPredefinedScheme data = currList[id];

					// need to create new
					if (scheme.SchemeId <= -1)
					{
						scheme.SchemeId = id;
						scheme.InternalScheme.SchemeID = id;
						scheme.InternalScheme.SchemeName = data.SchemeName;
						scheme.InternalScheme.DiskTimeout = data.DiskOffTime;
						scheme.InternalScheme.StandbyTimeout = data.StandByTime;
						scheme.InternalScheme.HibernateTimeout = data.HibernateTime;
                        // Hibernation is enabled only when the configured hibernate time is positive.
                        scheme.InternalScheme.HibernateEnabled = (data.HibernateTime > 0) ? true : false;
						scheme.InternalScheme.DisplayTimeout = data.DisplayOffTime;
						scheme.InternalScheme.ProcessorState = data.ProcessorState;

						scheme.ExtendedScheme.SchemeId = id;
						scheme.ExtendedScheme.SchemeIconNormal_None = data.SchemeIconNormal_None;
						scheme.ExtendedScheme.SchemeIconNormal_Mover = data.SchemeIconNormal_Mover;
						scheme.ExtendedScheme.SchemeIconNormal_Mdown = data.SchemeIconNormal_Mdown;
						scheme.ExtendedScheme.SchemeIconActive_None = data.SchemeIconActive_None;
						scheme.ExtendedScheme.SchemeIconActive_Mover = data.SchemeIconActive_Mover;
						scheme.ExtendedScheme.SchemeIconActive_Mdown = data.SchemeIconActive_Mdown;
						scheme.ExtendedScheme.TrayIconNormal = data.TrayIconNormal;
						scheme.ExtendedScheme.TrayIconActive = data.TrayIconActive;
						scheme.ExtendedScheme.IsPreDefined = true;

						scheme.Create();
					}
					else
					{
						scheme.InternalScheme.SchemeName = data.SchemeName;

						// data corruption
						if (scheme.ExtendedScheme.SchemeId < 0)
						{
							scheme.ExtendedScheme.SchemeId = id;
						}

						if (isFirstTime)
						{
							scheme.InternalScheme.DiskTimeout = data.DiskOffTime;
							scheme.InternalScheme.DisplayTimeout = data.DisplayOffTime;
							scheme.InternalScheme.HibernateTimeout = data.HibernateTime;
							scheme.InternalScheme.StandbyTimeout = data.StandByTime;
							scheme.InternalScheme.ProcessorState = data.ProcessorState;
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

						scheme.Write();
					}
				}

				// directly invoke SetCurrentScheme after read configuration file
				if (isFirstTime)
				{
					// Only on the first run, so a scheme the user picked later is kept.
					CommonSystemScheme.SetCurrentScheme(1);
				}					

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Get schemeItem from configx.lpm by scheme id => used by UI to check schemeName and password-required
		/// </summary>
		/// <param name="schemeId"></param>
		/// <returns></returns>
		public static PackageDataPredefinedScheme GetPreDefinedScheme(int schemeId)
		{
			// Returns a default struct with SchemeId -1 when the id is absent; callers must check
			// the id before using the other fields.
			PackageDataPredefinedScheme schemeItem = new PackageDataPredefinedScheme();
			
			if (!ConfigurationDataPackage.LoadPredefinedSchemeList().TryGetValue(schemeId, out schemeItem))
			{
				schemeItem.SchemeId = -1;
			}

			return schemeItem;
		}


		/// <summary>
		/// Delete the performance and power saver schemes
		/// </summary>
		public static void DeleteExtraScheme()
		{
			if (!PMHelperCommon.Common.IsAdmin())
			{
				return;
			}
			int currSchemeId = (int)CommonSystemScheme.GetCurrentSchemeId();

			// if curr is performance or powersaver scheme delete these schemes will cause data corruption
			if (currSchemeId == 2 || currSchemeId == 3)
			{
				CommonSystemScheme.SetCurrentScheme(1);
			}

			// Read again, because the switch to scheme 1 may not have worked; a scheme that is
			// still current is never deleted.
			currSchemeId = (int)CommonSystemScheme.GetCurrentSchemeId();

			SystemScheme highPerfScheme = new SystemScheme(2);
			// SchemeID equal to the requested id means the scheme exists.
			if (highPerfScheme.SchemeID == 2 && currSchemeId != 2)
			{
				highPerfScheme.Delete();
			}

			SystemScheme powerSaverScheme = new SystemScheme(3);
			if (powerSaverScheme.SchemeID == 3 && currSchemeId != 3)
			{
				powerSaverScheme.Delete();
			}			
		}
	}
}
