/*
 * Keeps extra per-scheme settings, made up of two flags, a saving value and icon strings, in the
 * per-user scheme package, and edits one entry at a time. PackageScheme holds a working copy of
 * one entry. Each of its Read, Write, Create and Delete calls constructs a fresh
 * CommonPackageScheme, which loads the whole package through DataPackage.LoadSchemeList. The call
 * then changes that dictionary and rewrites the whole file with DataPackage.SaveSchemePackage.
 * Nothing is cached between calls, so every change is a full read-modify-write of the file.
 */
using System.IO;
using System.Collections.Generic;

namespace PMHelperXP
{
	public class PackageScheme
	{
		/// <summary>
		/// Becomes -1 when Read finds no entry. DataPackage.SaveSchemePackage drops key -1, so a
		/// caller must set SchemeId to a real id before Write or Create persists anything.
		/// </summary>
		private int schemeId = 0;
		private bool isPreDefined = false;
		/// <summary>
		/// These initial values are what Create or Write store when Read has not filled the fields.
		/// </summary>
		private bool wakeupPasswordRequired = true;
		private int pwrSavingEffect = 80;
		private string schemeIconNormal_None = "";
		private string schemeIconNormal_Mover = "";
		private string schemeIconNormal_Mdown = "";
		private string schemeIconActive_None = "";
		private string schemeIconActive_Mover = "";
		private string schemeIconActive_Mdown = "";
		private string trayIconNormal = "";
		private string trayIconActive = "";


		public int SchemeId
		{
			get
			{
				return schemeId;
			}
			set
			{
				schemeId = value;
			}
		}

		public bool IsPreDefined
		{
			get
			{
				return isPreDefined;
			}
			set
			{
				isPreDefined = value;
			}
		}

		public bool WakeupPasswordRequired
		{
			get
			{
				return wakeupPasswordRequired;
			}
			set
			{
				wakeupPasswordRequired = value;
			}
		}

		public int PwrSavingEffect
		{
			get
			{
				return pwrSavingEffect;
			}
			set
			{
				pwrSavingEffect = value;
			}
		}

		public string SchemeIconNormal_None
		{
			get
			{
				return schemeIconNormal_None;
			}
			set
			{
				schemeIconNormal_None = value;
			}
		}

		public string SchemeIconNormal_Mover
		{
			get
			{
				return schemeIconNormal_Mover;
			}
			set
			{
				schemeIconNormal_Mover = value;
			}
		}

		public string SchemeIconNormal_Mdown
		{
			get
			{
				return schemeIconNormal_Mdown;
			}
			set
			{
				schemeIconNormal_Mdown = value;
			}
		}


		public string SchemeIconActive_None
		{
			get
			{
				return schemeIconActive_None;
			}
			set
			{
				schemeIconActive_None = value;
			}
		}

		public string SchemeIconActive_Mover
		{
			get
			{
				return schemeIconActive_Mover;
			}
			set
			{
				schemeIconActive_Mover = value;
			}
		}

		public string SchemeIconActive_Mdown
		{
			get
			{
				return schemeIconActive_Mdown;
			}
			set
			{
				schemeIconActive_Mdown = value;
			}
		}


		public string TrayIconNormal
		{
			get
			{
				return trayIconNormal;
			}
			set
			{
				trayIconNormal = value;
			}
		}


		public string TrayIconActive
		{
			get
			{
				return trayIconActive;
			}
			set
			{
				trayIconActive = value;
			}
		}


		public PackageScheme()
		{
		}


		/// <summary>
		/// Loads at once; check SchemeId afterwards, since a missing entry leaves it at -1 rather
		/// than throwing.
		/// </summary>
		public PackageScheme(int schemeId)
		{
			this.schemeId = schemeId;
			Read();
		}

		public bool Read()
		{
			CommonPackageScheme package = new CommonPackageScheme();
			PackageDataScheme data;

			// On a miss only schemeId changes; the other fields keep their current values, which
			// are the defaults for a new instance.
			if (!package.SchemeDictionary.TryGetValue(schemeId, out data))
			{
				this.schemeId = -1;
				return false;
			}

			this.isPreDefined = data.IsPreDefined;
			this.wakeupPasswordRequired = data.WakeupPasswordRequired;
			this.pwrSavingEffect = data.PwrSavingEffect;
			this.schemeIconNormal_None = data.SchemeIconNormal_None;
			this.schemeIconNormal_Mover = data.SchemeIconNormal_Mover;
			this.schemeIconNormal_Mdown = data.SchemeIconNormal_Mdown;
			this.schemeIconActive_None = data.SchemeIconActive_None;
			this.schemeIconActive_Mover = data.SchemeIconActive_Mover;
			this.schemeIconActive_Mdown = data.SchemeIconActive_Mdown;
			this.trayIconNormal = data.TrayIconNormal;
			this.trayIconActive = data.TrayIconActive;

			return true;
		}


		public bool Write()
		{
			CommonPackageScheme package = new CommonPackageScheme();
			Dictionary<int, PackageDataScheme> schemeDic = package.SchemeDictionary;

			// When the entry is missing, Create saves it first. This method's dictionary was
			// loaded before that, so the Remove below finds nothing, the Add still succeeds, and
			// the file is saved a second time with the same content.
			if (!package.SchemeDictionary.ContainsKey(schemeId))
			{
				Create();
			}

			PackageDataScheme data = new PackageDataScheme();
			data.SchemeId = this.schemeId;
			data.IsPreDefined = this.isPreDefined;
			data.WakeupPasswordRequired = this.wakeupPasswordRequired;
			data.PwrSavingEffect = this.pwrSavingEffect;
			data.SchemeIconNormal_None = this.schemeIconNormal_None;
			data.SchemeIconNormal_Mover = this.schemeIconNormal_Mover;
			data.SchemeIconNormal_Mdown = this.schemeIconNormal_Mdown;
			data.SchemeIconActive_None = this.schemeIconActive_None;
			data.SchemeIconActive_Mover = this.schemeIconActive_Mover;
			data.SchemeIconActive_Mdown = this.schemeIconActive_Mdown;
			data.TrayIconNormal = this.trayIconNormal;
			data.TrayIconActive = this.trayIconActive;

			// Remove before Add makes the insert a replace, where Add alone would throw for an
			// existing id.
			schemeDic.Remove(this.schemeId);
			schemeDic.Add(this.schemeId, data);

			// Returns the save's success; a failed save has already been reported inside
			// SaveSchemePackage.
			return DataPackage.SaveSchemePackage(package.packagePath, schemeDic);
		}


		public bool Create()
		{
			CommonPackageScheme package = new CommonPackageScheme();
			Dictionary<int, PackageDataScheme> schemeDic = package.SchemeDictionary;

			// An existing entry is overwritten instead of failing, so Create behaves like Write
			// without the existence check.
			if (schemeDic.ContainsKey(schemeId))
			{
				schemeDic.Remove(schemeId);
			}

			PackageDataScheme data = new PackageDataScheme();
			data.SchemeId = this.schemeId;
			data.IsPreDefined = this.isPreDefined;
			data.WakeupPasswordRequired = this.wakeupPasswordRequired;
			data.PwrSavingEffect = this.pwrSavingEffect;
			data.SchemeIconNormal_None = this.schemeIconNormal_None;
			data.SchemeIconNormal_Mover = this.schemeIconNormal_Mover;
			data.SchemeIconNormal_Mdown = this.schemeIconNormal_Mdown;
			data.SchemeIconActive_None = this.schemeIconActive_None;
			data.SchemeIconActive_Mover = this.schemeIconActive_Mover;
			data.SchemeIconActive_Mdown = this.schemeIconActive_Mdown;
			data.TrayIconNormal = this.trayIconNormal;
			data.TrayIconActive = this.trayIconActive;

			schemeDic.Add(this.schemeId, data);

			return DataPackage.SaveSchemePackage(package.packagePath, schemeDic);
		}


		public bool Delete()
		{
			CommonPackageScheme package = new CommonPackageScheme();
			Dictionary<int, PackageDataScheme> schemeDic = package.SchemeDictionary;

			// An absent id returns false without rewriting the file.
			if (!schemeDic.Remove(this.schemeId))
			{
				return false;
			}

			return DataPackage.SaveSchemePackage(package.packagePath, schemeDic);
		}
	}

	/// <summary>
	/// API to operate X package
	/// </summary>
	public class CommonPackageScheme
	{
		/// <summary>
		/// Built per instance from the static PackagePath fields.
		/// </summary>
		public string packagePath = PackagePath.SchemePackageFolder + PackagePath.SchemePackageName;

		private Dictionary<int, PackageDataScheme> schemeDictionary;

		public CommonPackageScheme()
		{
			// Creating the folder up front lets a later save to packagePath succeed for a user who
			// has never stored a package.
			if (!Directory.Exists(PackagePath.SchemePackageFolder))
			{
				Directory.CreateDirectory(PackagePath.SchemePackageFolder);
			}

			schemeDictionary = DataPackage.LoadSchemeList(packagePath);
			// Key -1 is the not-found marker set by PackageScheme.Read, so it is never exposed as
			// a real entry.
			schemeDictionary.Remove(-1);
		}


		/// <summary>
		/// Returns the live dictionary, not a copy; PackageScheme edits it directly before saving
		/// it back.
		/// </summary>
		public Dictionary<int, PackageDataScheme> SchemeDictionary
		{
			get
			{
				return schemeDictionary;
			}
		}

	}

	/// <summary>
	/// Read and Write purpose
	/// </summary>
	public struct PackageDataScheme
	{
		/// <summary>
		/// Saved in exactly this order by DataPackage.SaveSchemeList, with each boolean taking one
		/// byte.
		/// </summary>
		public int SchemeId;
		public bool IsPreDefined;
		public bool WakeupPasswordRequired;
		public int PwrSavingEffect;
		public string SchemeIconNormal_None;
		public string SchemeIconNormal_Mover;
		public string SchemeIconNormal_Mdown;
		public string SchemeIconActive_None;
		public string SchemeIconActive_Mover;
		public string SchemeIconActive_Mdown;
		public string TrayIconNormal;
		public string TrayIconActive;
	}
}
