using System;
using System.ComponentModel;

namespace VelneTro
{
    /// <summary>
    /// One item of PwrSchemeMgmt's scheme list. SchemeId is Guid.Empty when the scheme could not
    /// be read. IsActive tells the list when it changes, so the active mark moves at once.
    /// </summary>
    public class ViewerSchemeVista : INotifyPropertyChanged
    {
        private Guid schemeId = Guid.Empty;
        public Guid SchemeId
        {
            get { return schemeId; }
        }

        private string schemeName = string.Empty;
        public string SchemeName
        {
            get { return schemeName; }
        }

        private bool isActive;
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsActive"));
                }
            }
        }

        private bool isPredefined;
        public bool IsPredefined
        {
            get { return isPredefined; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ViewerSchemeVista(Guid schemeId)
        {
            PMHelperVista.CyviVioScheme scheme = new PMHelperVista.CyviVioScheme(schemeId);
            this.schemeId = scheme.SchemeId;
            if (this.schemeId == Guid.Empty)
            {
                return;
            }
            this.schemeName = scheme.InternalScheme.SchemeName;
            this.isActive = scheme.IsActive;
            this.isPredefined = scheme.ExtendedScheme.IsPreDefined;
        }
    }
}
