/*
 * Loads a Guid-keyed dictionary of package schemes from a file next to the running executable
 * during construction, removes the Guid.Empty entry, and exposes that dictionary.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
namespace PMHelperVista
{
    public class CommonPackageScheme
    {
        private Dictionary<Guid, PackageDataScheme> schemeDictionary;

        public CommonPackageScheme()
        {
            // Field initializers run before this body, so packagePath is already set when it is
            // read here.
            schemeDictionary = DataPackage.LoadSchemeList(packagePath);
            schemeDictionary.Remove(Guid.Empty);
        }

        public Dictionary<Guid, PackageDataScheme> SchemeDictionary
        {
            get
            {
                return schemeDictionary;
            }
        }

        public string packagePath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\ytvs.lpm";
    }
}
