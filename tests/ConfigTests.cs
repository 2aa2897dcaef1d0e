/*
 * Reads the shipped config tables through each template's lookups: by key, by key and level, as a
 * list or as a dictionary. It checks sample rows, nested attribute lists, a level without a boss,
 * a config value and a formatted text.
 */
using System.Linq;
using Xunit;

public class ConfigTests : GameTest
{
	[Fact]
	public void TablesAnswerFromTheShippedConfigText()
	{
		WeaponTemplate bat = WeaponTemplate.Tem("bat");
		Assert.Equal(WeaponType.stick, bat.type);
		Assert.Equal("Bat", bat.name.text);
		Assert.Equal(new[] { "bat:1", "bat:2" }, bat.attributeList.Select(a => a.key));
		Assert.Equal(2, WeaponAttributeTemplate.Lis("bat").Count);
		Assert.Equal(3, WeaponAttributeTemplate.Tem("bat", 2).ATK);

		MotorcycleTemplate thunder = MotorcycleTemplate.Dic()["thunder"];
		Assert.Equal(MotorCapacity.acc, thunder.capacity);
		Assert.Equal(650f, thunder.attributeList[0].mcf_max_rpm);
		Assert.Equal(BossType.copter, BossTemplate.Tem("copter").type);
		Assert.Equal(new[] { "ai1", "ai2" }, LevelTemplate.Tem("city:2").aiList.Select(a => a.key));
		Assert.Null(LevelTemplate.Tem("city:1").boss);
		Assert.Equal(TaskType.fullBloodPass, TaskTemplate.Tem("task4").type);
		Assert.Equal(0.5f, GameManager.config.Motorcycle_BrokenEffect_HP_Ratio);
		// The text key takes an argument, filled in here as Lv.3.
		Assert.Equal("Lv.3", GameManager.GetText("@2014", 3));
	}
}
