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
}
