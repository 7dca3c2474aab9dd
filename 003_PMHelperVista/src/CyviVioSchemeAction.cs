using System;
using System.Collections.Generic;
namespace PMHelperVista
{
    public class CyviVioSchemeAction
    {
        public CyviVioSchemeAction()
        {
        }
        /// <summary>
        /// Enumerates the schemes afresh on every get and returns a new dictionary of scheme GUID
        /// to name.
        /// </summary>
        public Dictionary<Guid, string> SchemeDictionary
        {
            get
            {
                CommonSystemScheme scheme = new CommonSystemScheme();
                scheme.LoadSchemeList();
                return scheme.SchemeDictionary;
            }
        }
    }
}
