using System;
using System.Collections.Generic;

namespace PMHelperVista
{
	/// <summary>
	/// Managed copy of one scheme's extra settings; every Read, Write, Create and Delete loads the
	/// package file again and works on that fresh copy.
	/// </summary>
	public class PackageScheme
	{
		private Guid schemeId = Guid.Empty;
		private bool isPreDefined = false;
		/// <summary>
		/// Brightness in percent; a scheme without a record keeps the display at full brightness
		/// and never dims it (MonitorIdleTime 0, in seconds).
		/// </summary>
		private int brightnessNomal = 100;
		private int brightnessIdle = 100;
		private int monitorIdleTime = 0;
		private int pwrSavingEffect = 80;
		private string schemeIconNormal_None = "";
		private string schemeIconNormal_Mover = "";
		private string schemeIconNormal_Mdown = "";
		private string schemeIconActive_None = "";
		private string schemeIconActive_Mover = "";
		private string schemeIconActive_Mdown = "";
		private string trayIconNormal = "";
		private string trayIconActive = "";


		public Guid SchemeId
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

		public int BrightnessNomal
		{
			get
			{
				return brightnessNomal;
			}
			set
			{
				brightnessNomal = value;
			}
		}

		public int BrightnessIdle
		{
			get
			{
				return brightnessIdle;
			}
			set
			{
				brightnessIdle = value;
			}
		}

		public int MonitorIdleTime
		{
			get
			{
				return monitorIdleTime;
			}
			set
			{
				monitorIdleTime = value;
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
		/// Loads at once; when the id is not in the package, SchemeId becomes Guid.Empty, which
		/// callers check to learn that the record must be created.
		/// </summary>
		public PackageScheme(Guid schemeId)
		{
			this.schemeId = schemeId;
			Read();
		}

		/// <summary>
		/// Returns false and sets schemeId to Guid.Empty when the package holds no entry for this
		/// id; the other fields then keep their earlier values.
		/// </summary>
		public bool Read()
		{
			CommonPackageScheme package = new CommonPackageScheme();
			PackageDataScheme data;

			if (!package.SchemeDictionary.TryGetValue(schemeId, out data))
			{
				this.schemeId = Guid.Empty;
				return false;
			}

			this.isPreDefined = data.IsPreDefined;
			this.brightnessNomal = data.BrightnessNomal;
			this.brightnessIdle = data.BrightnessIdle;
			this.monitorIdleTime = data.MonitorIdleTime;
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


		/// <summary>
		/// Adds the entry when it is missing and replaces it otherwise, then saves the whole
		/// package again.
		/// </summary>
		public bool Write()
		{
			return Create();
		}


		/// <summary>
		/// Overwrites any entry with this id, so calling it twice leaves one entry, not a
		/// duplicate.
		/// </summary>
		public bool Create()
		{
			CommonPackageScheme package = new CommonPackageScheme();
			Dictionary<Guid, PackageDataScheme> schemeDic = package.SchemeDictionary;

			PackageDataScheme data = new PackageDataScheme();
			data.SchemeId = this.schemeId;
			data.IsPreDefined = this.isPreDefined;
			data.BrightnessNomal = this.brightnessNomal;
			data.BrightnessIdle = this.brightnessIdle;
			data.MonitorIdleTime = this.monitorIdleTime;
			data.PwrSavingEffect = this.pwrSavingEffect;
			data.SchemeIconNormal_None = this.schemeIconNormal_None;
			data.SchemeIconNormal_Mover = this.schemeIconNormal_Mover;
			data.SchemeIconNormal_Mdown = this.schemeIconNormal_Mdown;
			data.SchemeIconActive_None = this.schemeIconActive_None;
			data.SchemeIconActive_Mover = this.schemeIconActive_Mover;
			data.SchemeIconActive_Mdown = this.schemeIconActive_Mdown;
			data.TrayIconNormal = this.trayIconNormal;
			data.TrayIconActive = this.trayIconActive;

			// The indexer adds a missing entry and replaces an existing one.
			schemeDic[this.schemeId] = data;

			return DataPackage.SaveSchemePackage(package.packagePath, schemeDic);
		}


		/// <summary>
		/// Returns false and writes nothing when the id is not in the package.
		/// </summary>
		public bool Delete()
		{
			CommonPackageScheme package = new CommonPackageScheme();
			Dictionary<Guid, PackageDataScheme> schemeDic = package.SchemeDictionary;

			if (!schemeDic.Remove(this.schemeId))
			{
				return false;
			}

			return DataPackage.SaveSchemePackage(package.packagePath, schemeDic);
		}
	}
}
