using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using PMHelperCommon;
using PMHelperXP;
using Xunit;

// Issue A, jobs 1 to 7: the XP schemes through PMHelperXP over the stand-in's schemes.
public class XpSchemeTests
{
    // As PwrSchemeEditXP.btnSave_Click builds a new scheme: times in seconds, id 0 to start from.
    static CyviVioScheme NewScheme(string name, int display, int disk, int standby, int hibernate, PowerEnum.Process_Throttle state)
    {
        CyviVioScheme scheme = new CyviVioScheme();
        scheme.ExtendedScheme = new PackageScheme();
        scheme.SchemeId = 0;
        scheme.InternalScheme = new SystemScheme();
        scheme.InternalScheme.SchemeName = name;
        scheme.InternalScheme.DisplayTimeout = display;
        scheme.InternalScheme.DiskTimeout = disk;
        scheme.InternalScheme.StandbyTimeout = standby;
        scheme.InternalScheme.HibernateTimeout = hibernate;
        scheme.InternalScheme.ProcessorState = state;
        scheme.ExtendedScheme.WakeupPasswordRequired = false;
        Assert.True(scheme.Create());
        return scheme;
    }

    static int[] Times(SystemScheme s)
    {
        return new[] { s.DisplayTimeout, s.DiskTimeout, s.StandbyTimeout, s.HibernateTimeout };
    }

    static void WriteDamaged(string path)
    {
        // A valid header whose one entry is missing.
        File.WriteAllBytes(path, new byte[] { 0x6C, 0x70, 0x6D, 1, 0, 0, 0, 19, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0 });
    }

    [Fact]
    public void SchemeIsCreatedReadWrittenAndDeleted()
    {
        int id = NewScheme("XP test", 300, 600, 900, 1800, PowerEnum.Process_Throttle.PO_THROTTLE_DEGRADE).SchemeId;

        Assert.Equal("XP test", new CyviVioSchemeAction().SchemeDictionary[(uint)id]);
        CyviVioScheme read = new CyviVioScheme(id);
        Assert.Equal(id, read.SchemeId);
        Assert.Equal(new[] { 300, 600, 900, 1800 }, Times(read.InternalScheme));
        Assert.Equal(PowerEnum.Process_Throttle.PO_THROTTLE_DEGRADE, read.InternalScheme.ProcessorState);
        Assert.Equal(id, read.ExtendedScheme.SchemeId);
        Assert.False(read.ExtendedScheme.WakeupPasswordRequired);
        Assert.True(new CommonPackageScheme().SchemeDictionary.ContainsKey(id));

        read.InternalScheme.SchemeName = "XP test 2";
        read.InternalScheme.DisplayTimeout = 120;
        read.InternalScheme.ProcessorState = PowerEnum.Process_Throttle.PO_THROTTLE_NONE;
        Assert.True(read.Write());
        CyviVioScheme written = new CyviVioScheme(id);
        Assert.Equal("XP test 2", written.InternalScheme.SchemeName);
        Assert.Equal(new[] { 120, 600, 900, 1800 }, Times(written.InternalScheme));
        Assert.Equal(PowerEnum.Process_Throttle.PO_THROTTLE_NONE, written.InternalScheme.ProcessorState);
        Assert.True(CommonSystemScheme.SetProcessorState(id, PowerEnum.Process_Throttle.PO_THROTTLE_DEGRADE));
        Assert.True(CommonSystemScheme.WriteProcessorScheme(id, CommonSystemScheme.GetProcessorScheme(id)));

        Assert.True(written.Delete());
        Assert.False(new CyviVioSchemeAction().SchemeDictionary.ContainsKey((uint)id));
        Assert.Equal(-1, new CyviVioScheme(id).SchemeId);
        Assert.False(new CommonPackageScheme().SchemeDictionary.ContainsKey(id));

        // A system scheme with no package entry yet keeps its package settings once written.
        SystemScheme plain = new SystemScheme();
        plain.SchemeName = "XP no package";
        Assert.True(plain.Create());
        CyviVioScheme edited = new CyviVioScheme(plain.SchemeID);
        edited.ExtendedScheme.WakeupPasswordRequired = false;
        Assert.True(edited.Write());
        Assert.False(new CyviVioScheme(plain.SchemeID).ExtendedScheme.WakeupPasswordRequired);
        Assert.True(edited.Delete());
    }

    // The policies are handed to powrprof.dll as bytes, so they must take the Windows sizes.
    [Fact]
    public void PolicyStructuresHaveTheWindowsSizes()
    {
        Assert.Equal(144, Marshal.SizeOf(typeof(PowerStructure.POWER_POLICY)));
        Assert.Equal(156, Marshal.SizeOf(typeof(PowerStructure.MACHINE_PROCESSOR_POWER_POLICY)));
        Assert.Equal(192, Marshal.SizeOf(typeof(PowerStructure.GLOBAL_POWER_POLICY)));
        Assert.Equal(232, Marshal.SizeOf(typeof(PowerStructure.SYSTEM_POWER_POLICY)));
    }

    [Fact]
    public void CreateTakesTheFirstFreeIndexFromItsId()
    {
        Dictionary<uint, string> before = new CyviVioSchemeAction().SchemeDictionary;
        uint free = 3;
        while (before.ContainsKey(free))
        {
            free++;
        }
        SystemScheme scheme = new SystemScheme();
        scheme.SchemeID = 3;
        scheme.SchemeName = "XP free index";
        Assert.True(scheme.Create());
        Assert.Equal((int)free, scheme.SchemeID);
        Assert.Equal(before.Count + 1, new CyviVioSchemeAction().SchemeDictionary.Count);
        Assert.True(scheme.Delete());

        // The stand-in holds 256 schemes, so a write past them fails as a refused system write.
        SystemScheme refused = new SystemScheme();
        refused.SchemeID = 300;
        refused.SchemeName = "XP refused";
        Assert.False(refused.Create());
    }

    // Hibernate counts from the start of idle; standby 0 makes the idle action hibernate at once.
    [Theory]
    [InlineData(0, 1800, PowerEnum.POWER_ACTION.PowerActionHibernate, 1800, 0)]
    [InlineData(600, 1800, PowerEnum.POWER_ACTION.PowerActionSleep, 600, 1200)]
    [InlineData(600, 0, PowerEnum.POWER_ACTION.PowerActionSleep, 600, 0)]
    public void StandbyAndHibernateMapOntoTheIdlePolicy(int standby, int hibernate, PowerEnum.POWER_ACTION action, uint idle, uint doze)
    {
        int id = NewScheme("XP idle " + standby + "/" + hibernate, 0, 0, standby, hibernate, PowerEnum.Process_Throttle.PO_THROTTLE_ADAPTIVE).SchemeId;

        bool readResult = false;
        PowerStructure.POWER_POLICY policy = new CommonSystemScheme().ReadScheme((uint)id, ref readResult);
        Assert.True(readResult);
        Assert.Equal(action, policy.user.IdleAc.Action);
        Assert.Equal(idle, policy.user.IdleTimeoutAc);
        Assert.Equal(doze, policy.machine.DozeS4TimeoutAc);
        SystemScheme read = new SystemScheme(id);
        Assert.Equal(new[] { standby, hibernate }, new[] { read.StandbyTimeout, read.HibernateTimeout });
        Assert.True(read.Delete());
    }

    [Fact]
    public void ActiveSchemeSwitches()
    {
        ConfigrationCommonAction.ApplyPredefinedScheme(false);

        Assert.True(CyviVioSchemeAction.AlternateCurrentScheme(0));
        Assert.Equal(0u, CommonSystemScheme.GetCurrentSchemeId());
        Assert.True(new CyviVioScheme(0).IsActive);
        Assert.False(CyviVioSchemeAction.AlternateCurrentScheme(200));
        Assert.Equal(0u, CommonSystemScheme.GetCurrentSchemeId());

        Assert.True(new CyviVioSchemeAction().AlternateCurrentToDefault());
        uint current = CommonSystemScheme.GetCurrentSchemeId();
        Assert.Equal("均衡", new CyviVioSchemeAction().SchemeDictionary[current]);
    }

    [Fact]
    public void PredefinedSchemesReplaceTheExtraSchemes()
    {
        ConfigrationCommonAction.ApplyPredefinedScheme(false);
        Assert.True(CommonSystemScheme.SetCurrentScheme(2));
        ConfigrationCommonAction.DeleteExtraScheme();
        Assert.Equal(1u, CommonSystemScheme.GetCurrentSchemeId());
        Dictionary<uint, string> left = new CyviVioSchemeAction().SchemeDictionary;
        Assert.False(left.ContainsKey(2) || left.ContainsKey(3));

        Assert.True(ConfigrationCommonAction.ApplyPredefinedScheme(true));
        Assert.Equal(1u, CommonSystemScheme.GetCurrentSchemeId());
        foreach (int id in new[] { 1, 2, 3 })
        {
            PackageDataPredefinedScheme data = ConfigrationCommonAction.GetPreDefinedScheme(id);
            CyviVioScheme scheme = new CyviVioScheme(id);
            Assert.Equal(data.SchemeName, scheme.InternalScheme.SchemeName);
            Assert.Equal(new[] { data.DisplayOffTime, data.DiskOffTime, data.StandByTime, data.HibernateTime }, Times(scheme.InternalScheme));
            Assert.Equal(data.ProcessorState, scheme.InternalScheme.ProcessorState);
            Assert.True(scheme.ExtendedScheme.IsPreDefined);
            Assert.Equal(data.SchemeIconNormal_None, scheme.ExtendedScheme.SchemeIconNormal_None);
        }
        Assert.Equal("均衡", ConfigrationCommonAction.GetPreDefinedScheme(1).SchemeName);
        Assert.Equal(-1, ConfigrationCommonAction.GetPreDefinedScheme(9).SchemeId);
    }

    // After the first time, the predefined names and icons come back but the user's times stay.
    [Fact]
    public void LaterPredefinedRunKeepsTheUsersTimes()
    {
        ConfigrationCommonAction.ApplyPredefinedScheme(false);
        CyviVioScheme scheme = new CyviVioScheme(1);
        scheme.InternalScheme.SchemeName = "renamed";
        scheme.InternalScheme.DisplayTimeout = 60;
        Assert.True(scheme.Write());

        Assert.True(ConfigrationCommonAction.ApplyPredefinedScheme(false));
        CyviVioScheme again = new CyviVioScheme(1);
        Assert.Equal("均衡", again.InternalScheme.SchemeName);
        Assert.Equal(60, again.InternalScheme.DisplayTimeout);
    }

    [Fact]
    public void RestoreDefaultsRewritesTheSixSchemes()
    {
        ConfigrationCommonAction.ApplyPredefinedScheme(false);
        int user = NewScheme("XP user", 60, 60, 60, 0, PowerEnum.Process_Throttle.PO_THROTTLE_NONE).SchemeId;

        Dictionary<int, SysDefaultParaScheme> defaults = SysDefaultPara.LoadDefaultSchemeList();
        Dictionary<int, SysDefaultParaScheme> five = new Dictionary<int, SysDefaultParaScheme>(defaults);
        five.Remove(5);
        // Fewer than six defaults change nothing.
        Assert.True(SysDefaultPara.SavePackage(five));
        Assert.False(SysDefaultParaAction.RestoreDefaultScheme());
        Assert.True(new CyviVioSchemeAction().SchemeDictionary.ContainsKey((uint)user));
        ProgramFolderAttribute.Install();

        Assert.True(SysDefaultParaAction.RestoreDefaultScheme());
        Dictionary<uint, string> schemes = new CyviVioSchemeAction().SchemeDictionary;
        Assert.Equal(new uint[] { 0, 1, 2, 3, 4, 5 }, new List<uint>(schemes.Keys).ToArray());
        foreach (SysDefaultParaScheme para in defaults.Values)
        {
            SystemScheme scheme = new SystemScheme(para.SchemeId);
            Assert.Equal(para.SchemeName, scheme.SchemeName);
            Assert.Equal(new[] { para.DisplayOffTime, para.DiskOffTime, para.StandByTime, para.HibernateTime }, Times(scheme));
        }
        Assert.Equal(0u, CommonSystemScheme.GetCurrentSchemeId());
        Assert.False(Directory.Exists(PackagePath.SchemePackageFolder));
        // Without a package folder, as when the user never saved one, it still succeeds.
        Assert.True(SysDefaultParaAction.RestoreDefaultScheme());
    }

    [Fact]
    public void SavingEffectFollowsTheTimeouts()
    {
        CyviVioScheme scheme = NewScheme("XP saving", 60, 120, 300, 0, PowerEnum.Process_Throttle.PO_THROTTLE_ADAPTIVE);
        int shortTimes = new CyviVioScheme(scheme.SchemeId).ExtendedScheme.PwrSavingEffect;
        Assert.InRange(shortTimes, 1, 100);

        // The estimate covers one hour, so standby after two hours saves as much as after one.
        scheme.InternalScheme.StandbyTimeout = 3600;
        Assert.True(scheme.Write());
        int oneHour = new CyviVioScheme(scheme.SchemeId).ExtendedScheme.PwrSavingEffect;
        scheme.InternalScheme.StandbyTimeout = 7200;
        Assert.True(scheme.Write());
        Assert.Equal(oneHour, new CyviVioScheme(scheme.SchemeId).ExtendedScheme.PwrSavingEffect);

        scheme.InternalScheme.DisplayTimeout = 0;
        scheme.InternalScheme.DiskTimeout = 0;
        scheme.InternalScheme.StandbyTimeout = 0;
        scheme.InternalScheme.ProcessorState = PowerEnum.Process_Throttle.PO_THROTTLE_NONE;
        Assert.True(scheme.Write());
        CyviVioScheme never = new CyviVioScheme(scheme.SchemeId);
        Assert.InRange(never.ExtendedScheme.PwrSavingEffect, 0, shortTimes - 1);
        Assert.True(new MachineParameter().DefaultPwrCost > 0);
        Assert.True(never.Delete());
    }

    // This machine has no cpufreq, so its clocks read 0; where it has one they come from it.
    [Fact]
    public void ProcessorClockReadsThisMachine()
    {
        SYSTEM_INFO info;
        NativeMethod.GetSystemInfo(out info);
        Assert.Equal(Environment.ProcessorCount, (int)info.dwNumberOfProcessors);

        string maxFile = "/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq";
        int max = File.Exists(maxFile) ? int.Parse(File.ReadAllText(maxFile).Trim()) / 1000 : 0;
        ProcessorClock clock = new ProcessorClock();
        Assert.Equal(max, clock.MaxClock);
        Assert.InRange(clock.CurrentClock, 0, max);
        Assert.InRange(clock.MinClock, 0, max);
    }

    [Fact]
    public void DamagedPackagesReadAsEmpty()
    {
        // The loader makes the package folder; it deletes a damaged ytxs.lpm, which then reads as empty.
        new CommonPackageScheme();
        WriteDamaged(PackagePath.SchemePackageFolder + PackagePath.SchemePackageName);
        Assert.Equal("ytxs.lpm", Assert.Throws<FileDestroyedException>(() => new CommonPackageScheme()).Message);
        Assert.Empty(new CommonPackageScheme().SchemeDictionary);

        WriteDamaged(ConfigurationDataPackage.configPackagePath);
        Assert.Equal("configx.lpm", Assert.Throws<FileDestroyedException>(() => ConfigurationDataPackage.LoadPredefinedSchemeList()).Message);
        Assert.False(ConfigrationCommonAction.ApplyPredefinedScheme(false));
    }
}
