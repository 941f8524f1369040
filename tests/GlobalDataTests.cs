using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The player-data rules that the unit screens and the battle rest on.</summary>
public class GlobalDataTests
{
	static GlobalData.UnitData NewGlobalDataWithUnit()
	{
		// The loop is reset so that no object of an earlier test takes part. One frame runs after
		// the component is added and before the grow table is filled.
		PlayerLoop.Reset();
		new GameObject("GlobalData").AddComponent<GlobalData>();
		PlayerLoop.RunFrame();
		GlobalData.AddUnitGrowTable(new GlobalData.UnitGrowTable { grow_id = 7, hp = 3, atk = 2, def = 1, luck = 4 });
		return new GlobalData.UnitData { card_id = 1, grow_id = 7, base_hp = 10, base_atk = 5, base_def = 6, base_luck = 2 };
	}

	[Fact]
	public void UnitStatusGrowsWithLevelAndIsStoredScaled()
	{
		GlobalData.UnitData unit = NewGlobalDataWithUnit();
		// HP is kept at 1/25, ATK and DEF at 1/8 of their shown value; each level above 1 adds the grow table's step
		Assert.Equal((10 + 3 * 9) * 25, GlobalData.GetUnitHp(unit, 10));
		Assert.Equal((5 + 2 * 9) * 8, GlobalData.GetUnitAtk(unit, 10));
		Assert.Equal((6 + 1 * 9) * 8, GlobalData.GetUnitDef(unit, 10));
		Assert.Equal(2 + 4 * 9, GlobalData.GetUnitLuck(unit, 10));
		// Level 1 adds no step: 10 × 25 = 250.
		Assert.Equal(10 * 25, GlobalData.GetUnitHp(unit, 1));
	}
}
