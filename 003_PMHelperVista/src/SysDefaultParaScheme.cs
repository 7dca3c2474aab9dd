/*
 * Value type holding a scheme's system parameters: its identity, a password flag, timeouts, a
 * hibernate-enabled flag and processor limits.
 */
using System;
namespace PMHelperVista
{
    public struct SysDefaultParaScheme
    {
        public Guid SchemeId;
        public string SchemeName;
        public bool RequirePassword;
        public int DiskOffTime;
        public int StandByTime;
        public int HibernateTime;
        public bool HibernateEnabled;
        public int DisplayOffTime;
        public int ProcessorMax;
        public int ProcessorMin;
    }
}
