using System;
using Xunit;

public class LootTests
{
    [Fact]
    public void EveryPackAndBonusTheCodeCreatesHasItsAsset()
    {
        foreach (LootPackType type in Enum.GetValues(typeof(LootPackType)))
            Assert.NotNull(LootFactory.Create(type));
        foreach (StatBonusType type in new[] { StatBonusType.Money, StatBonusType.Fame, StatBonusType.Lifespan, StatBonusType.Strength, StatBonusType.Damage, StatBonusType.Armor })
            Assert.NotNull(LootFactory.GetIcon(type));
        Assert.Equal(1000, LootFactory.Create(StatBonusType.Money, 1000).Value);
        Assert.True(LootFactory.Create(EquipmentType.Flyer).IsTrait);
        Assert.False(LootFactory.Create(EquipmentType.Idol).IsTrait);
    }

    [Fact]
    public void APackHandsOutCopiesSoBonusesDoNotGrowAcrossPacks()
    {
        LootPack first = LootFactory.Create(LootPackType.Chest2);
        // What the gravestone and gold mine bonuses do to a pack's stat bonus.
        ((StatBonus)first.Loot[0]).Value += 500;
        LootPack second = LootFactory.Create(LootPackType.Chest2);
        Assert.Equal(1000, ((StatBonus)second.Loot[0]).Value);
        Assert.NotSame(first.Loot[1], second.Loot[1]);
    }
}
