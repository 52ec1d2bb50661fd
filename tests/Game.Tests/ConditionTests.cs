/*
 * Checks that a kill condition counts only kills of the monster in its parameters and reports done
 * at the target count.
 */
using System.Collections.Generic;
using ComponentEngine;
using Xunit;

public class ConditionTests
{
    private static KillMonsterConditon KillCondition(string calc)
    {
        // The text table is static on BaseCondition, so each call replaces it for every condition.
        BaseCondition.ConditionCof = new Dictionary<EConditionType, string> { { EConditionType.EKillMonster, "击杀{0}只" } };
        KillMonsterConditon c = new KillMonsterConditon { Type = EConditionType.EKillMonster };
        c.InitParm("2", calc);
        c.Reset();
        return c;
    }

    [Fact]
    public void Kill_condition_counts_kills_of_its_monster_until_done()
    {
        KillMonsterConditon c = KillCondition("1001|2");
        Assert.Equal("击杀2只", c.strComplete);

        c.Check(new double[] { 1001 });
        Assert.False(c.IsDone);
        Assert.Equal("(1/2)", c.strProgress);

        // Neither another monster's id nor a null argument moves the progress.
        c.Check(new double[] { 1002 });
        c.Check(null);
        Assert.Equal("(1/2)", c.strProgress);

        c.Check(new double[] { 1001 });
        Assert.True(c.IsDone);
        Assert.Equal("(2/2)", c.strProgress);
    }
}
