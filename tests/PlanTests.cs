using System;
using System.IO;
using PMHelperPlan;
using Xunit;

// Issue B, jobs 5 to 7: the plans of PMHelperPlan, which take their Vista paths here.
public class PlanTests
{
    static CyviVioPlan NewPlan(PlanAction action, string content)
    {
        CyviVioPlan plan = new CyviVioPlan();
        plan.PlanId = Guid.NewGuid();
        plan.IsEnabled = true;
        plan.PlanActionType = action;
        plan.PlanActionContent = content;
        plan.PlanExcuteTime = new DateTime(2009, 11, 1, 18, 0, 0);
        plan.NotifyTime = 10;
        Assert.True(plan.Create());
        return plan;
    }

    [Fact]
    public void PlanIsCreatedReadWrittenAndDeleted()
    {
        Guid id = NewPlan(PlanAction.ShutDown, "").PlanId;
        CyviVioPlan read = new CyviVioPlan(id);
        Assert.Equal(id, read.PlanId);
        Assert.Equal("每天 18:00关机", read.PlanName);
        Assert.Equal(10, read.NotifyTime);
        // A new plan counts as last run and cancelled a day ago.
        Assert.True(read.LastExcuteTime < DateTime.Now && read.PlanCancelDate < DateTime.Today);
        Assert.False(read.Create());

        read.PlanActionType = PlanAction.Hibernate;
        read.PlanFrequency = Frequency.EveryWeek;
        read.PlanExcuteDate = "5";
        Assert.True(read.Write());
        Assert.Equal("每周周五 18:00睡眠", new CyviVioPlan(id).PlanName);

        Assert.True(read.Delete());
        Assert.Equal(Guid.Empty, new CyviVioPlan(id).PlanId);

        Assert.True(CyviVioPlanAction.GenerateDefaultPlan());
        PackageDataPlan made = Assert.Single(new CyviVioPlanAction().PlanDictionary.Values, p => !p.IsEnabled && p.PlanName == "每天 18:00关机" && p.NotifyTime == 30);
        Assert.True(new CyviVioPlan(made.PlanId).Delete());
    }

    [Fact]
    public void PlanOfADeletedSchemeIsDroppedWhenRead()
    {
        PMHelperVista.CyviVioScheme scheme = VistaSchemeTests.NewScheme("Plan target", new Guid("381b4222-f694-41f0-9685-ff5bb260df2e"));
        Guid planId = NewPlan(PlanAction.ActivateScheme, scheme.SchemeId.ToString()).PlanId;
        Assert.Equal("每天 18:00切换到电源方案Plan target", new CyviVioPlan(planId).PlanName);
        Assert.True(new CyviVioPlanAction().IsPwrSchemeOccupied(scheme.SchemeId));

        Assert.True(scheme.Delete());
        Assert.False(new CyviVioPlanAction().IsPwrSchemeOccupied(scheme.SchemeId));
        Assert.Equal(Guid.Empty, new CyviVioPlan(planId).PlanId);
        Assert.False(new CyviVioPlanAction().PlanDictionary.ContainsKey(planId));
    }

    [Fact]
    public void NextRunFollowsTheFrequencyRules()
    {
        // Wednesday 10 January 2024, 10:00.
        DateTime now = new DateTime(2024, 1, 10, 10, 0, 0);
        CyviVioPlan plan = new CyviVioPlan();
        plan.PlanId = Guid.NewGuid();
        plan.PlanExcuteTime = new DateTime(2009, 11, 1, 18, 0, 0);

        plan.PlanFrequency = Frequency.EveryDay;
        Assert.Equal(new DateTime(2024, 1, 10, 18, 0, 0), plan.GetExcuteDateTime(now));
        // A time already past today runs tomorrow.
        Assert.Equal(new DateTime(2024, 1, 11, 18, 0, 0), plan.GetExcuteDateTime(now.AddHours(9)));

        plan.PlanFrequency = Frequency.EveryWeek;
        plan.PlanExcuteDate = "5";
        Assert.Equal(new DateTime(2024, 1, 12, 18, 0, 0), plan.GetExcuteDateTime(now));
        // A weekday already past this week runs next week.
        plan.PlanExcuteDate = "1";
        Assert.Equal(new DateTime(2024, 1, 15, 18, 0, 0), plan.GetExcuteDateTime(now));

        // A set date is kept even when it has passed.
        plan.PlanFrequency = Frequency.SpecialDate;
        plan.PlanExcuteDate = "2024-01-05";
        Assert.Equal(new DateTime(2024, 1, 5, 18, 0, 0), plan.GetExcuteDateTime(now));

        // A plan that did not load always looks due.
        plan.PlanId = Guid.Empty;
        Assert.Equal(now.AddDays(-1), plan.GetExcuteDateTime(now));
    }

    [Fact]
    public void DamagedPlanFileReadsAsEmpty()
    {
        string path = new CyviVioPlanAction().packagePath;
        using (BinaryWriter writer = new BinaryWriter(new FileStream(path, FileMode.Create)))
        {
            // A sound header and length, then one plan whose id is not a GUID.
            writer.Write(new byte[] { 0x6c, 0x70, 0x6d });
            writer.Write(1);
            writer.Write((long)0);
            writer.Write(1);
            writer.Write("not a guid");
            writer.Seek(7, SeekOrigin.Begin);
            writer.Write(writer.BaseStream.Length);
        }

        Assert.Empty(new CyviVioPlanAction().PlanDictionary);
        File.Delete(path);
    }
}
