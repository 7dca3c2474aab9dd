/*
 * Switches the active power scheme. AlternateCurrentScheme only activates a scheme that
 * CyviVioScheme can read, and applies its package part's wakeup-password choice through powercfg
 * before SetCurrentScheme. AlternateCurrentToDefault looks for the scheme whose name equals the
 * literal and switches to it only when its package part marks it predefined.
 */
using System;
using System.Collections.Generic;
namespace PMHelperXP
{
    public class CyviVioSchemeAction
    {
        public CyviVioSchemeAction()
        {
        }
        public Dictionary<UInt32, string> SchemeDictionary
        {
            get
            {
                CommonSystemScheme scheme = new CommonSystemScheme();
                scheme.LoadSchemeList();
                return scheme.SchemeDictionary;
            }
        }
        //设置当前电源计划
        public static Boolean AlternateCurrentScheme(Int32 schemeId)
        {
            CyviVioScheme cyviVioScheme = new CyviVioScheme(schemeId);
            if (cyviVioScheme.SchemeId < 0)
            {
                return false;
            }
            CommonSystemScheme.SystemResumePassword(cyviVioScheme.ExtendedScheme.WakeupPasswordRequired);
            return CommonSystemScheme.SetCurrentScheme(schemeId);
        }

        public Boolean AlternateCurrentToDefault()
        {
            Dictionary<UInt32, string> schemeIds = this.SchemeDictionary;
            foreach (UInt32 schemeId in schemeIds.Keys)
            {
                if (string.Equals(schemeIds[schemeId], "均衡"))
                {
                    CyviVioScheme scheme = new CyviVioScheme((int)schemeId);
                    if (scheme.SchemeId < 0)
                    {
                        return false;
                    }
                    else if (scheme.ExtendedScheme.IsPreDefined)
                    {
                        AlternateCurrentScheme((int)schemeId);
                        return true;
                    }
                }
            }
            // Also reached when no scheme has that name or the match is not predefined; false
            // comes only from a matching scheme that fails to read.
            return true;
        }
    }
}
