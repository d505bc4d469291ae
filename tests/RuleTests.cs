/*
 * Pins down single rules behind the gameplay, each by one path through the game. The rules covered
 * are reload limits, the Russian plural names for dropped ammo, damage and death, the spawner's
 * limits, level rewards and unlocks, where stories lead, shop refusals and the progress reset.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, one path each.
/// </summary>
public class RuleTests
{
    [Fact]
    public void ShooterReloadsOnlyWhatTheReserveHoldsAndNeverMidReloadOrWhenFull()
    {
        Game.Start("Level1", ("MagazineBonus", 1));
        Game.SetEnemies(enemy => enemy.dropChance = 0f);
        Animator weapon = Game.Get<Animator>("Main Camera/Weapon");
        // MagazineBonus 1 adds 2 to both counts, so 6 / 12 becomes 8 / 14.
        Assert.Equal("8 / 14", Game.Text("Canvas/AmmoText"));

        // Reload on a full magazine is ignored. After one shot a reload starts, and the shot and
        // the second reload pressed during it are ignored. That leaves one Reload and one Fire
        // trigger, and 7 / 14 refills to 8 / 13.
        Game.Do("press <Keyboard>/r", "press <Mouse>/leftButton", "press <Keyboard>/r");
        Game.Do("press <Mouse>/leftButton", "press <Keyboard>/r");
        Assert.Equal(1, weapon.TriggerCount("Reload"));
        Game.Do("wait 1.6");
        Assert.Equal(1, weapon.TriggerCount("Fire"));
        Assert.Equal("8 / 13", Game.Text("Canvas/AmmoText"));

        for (int i = 0; i < 5; i++) Game.Do("press <Mouse>/leftButton");
        // Five shots leave 3 in the magazine. With the reserve cut to 3, reload can add only 3 of
        // the 5 missing, giving 6 / 0.
        Game.Get<Shooter>("Main Camera").totalAmmo = 3;
        Game.Do("press <Keyboard>/r", "wait 1.6");
        Assert.Equal("6 / 0", Game.Text("Canvas/AmmoText"));

        for (int i = 0; i < 6; i++) Game.Do("press <Mouse>/leftButton");
        Game.Do("press <Mouse>/leftButton", "press <Keyboard>/r");
        Assert.Equal(2, weapon.TriggerCount("Reload"));
    }

    [Theory]
    [InlineData(1, "+1 патрон")]
    [InlineData(3, "+3 патрона")]
    [InlineData(5, "+5 патронов")]
    [InlineData(12, "+12 патронов")]
    [InlineData(21, "+21 патрон")]
    public void DroppedAmmoIsNamedInRussianPlural(int amount, string text)
    {
        // DamageBonus 1 makes one shot kill, and the fixed drop amount picks the noun: 1 and 21
        // take патрон, 3 takes патрона, 5 and 12 take патронов.
        Game.Start("Level1", ("DamageBonus", 1));
        Game.SetEnemies(enemy =>
        {
            enemy.dropChance = 1f;
            enemy.minAmmoDrop = enemy.maxAmmoDrop = amount;
        });
        Game.WaitAndShoot(1);
        Assert.Equal(text, Game.Text("Canvas/FloatingText(Clone)"));
    }

    [Fact]
    public void EachHitDealsOneOfThreePlusTheHealthBonusAndHitsAfterDeathAreIgnored()
    {
        Game.Start("Level1", ("HealthBonus", 1));
        PlayerHealth player = Game.Get<PlayerHealth>("Main Camera");
        Image flash = Game.Get<Image>("Canvas/DamageFlash");
        // With HealthBonus 1 the player is still alive at 4 s and 5 s under attack, and dead by
        // 5.5 s.
        Game.Do("wait 4");
        Assert.False(Game.Find("Canvas/DeathScreen").activeSelf);
        Game.Do("wait 1");
        Assert.False(Game.Find("Canvas/DeathScreen").activeSelf);
        Game.Do("wait 0.5");
        Assert.True(Game.Find("Canvas/DeathScreen").activeSelf);

        // The flash is cleared by hand so that a hit after death, which must be ignored, would
        // show as an alpha above 0.
        flash.color = new Color(1, 0, 0, 0);
        player.TakeDamage(1);
        Assert.Equal(0f, flash.color.a);
    }

    [Theory]
    [InlineData("Canvas/DeathScreen/Restart", "Level1")]
    [InlineData("Canvas/DeathScreen/Menu", "menu")]
    public void DeathScreenExitsRunTimeAgain(string button, string scene)
    {
        Game.Start("Level1");
        Game.Get<PlayerHealth>("Main Camera").TakeDamage(3);
        Assert.Equal(0f, Time.timeScale);
        Game.Do("click " + button);
        Assert.Equal(scene, Game.Scene);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void SpawnerKeepsToItsMaximumAndSendsANewWaveWhenNoneRemain()
    {
        Game.Start("Level1");
        Spawner spawner = Game.Get<Spawner>("Spawner");
        spawner.maxEnemiesOnLevel = 4;
        spawner.spawnInterval = 0.5f;
        // Four enemies after three seconds show that spawning stops at maxEnemiesOnLevel despite
        // the 0.5 s interval.
        Game.Do("wait 3");
        Assert.Equal(4, Game.Enemies);

        Game.Start("Level1");
        Game.Get<Spawner>("Spawner").enemiesToKillForSpawn = 10;
        Game.SetEnemies(enemy => enemy.dropChance = 0f);
        Game.WaitAndShoot(6);
        Assert.Equal(1, Game.Enemies);
        Game.Do("wait 1");
        Assert.Equal(3, Game.Enemies);
    }

    [Theory]
    [InlineData(1, 3, 3, 1)]
    [InlineData(3, 1, 4, 3)]
    public void LevelRewardReplacesTheRunTallyAndUnlocksWithoutLowering(int level, int unlocked, int unlockedAfter, int story)
    {
        Game.Start("Level" + level, ("Coins", 5), ("UnlockedLevel", unlocked));
        PlayerPrefs.SetInt("CoinsEarnedThisRun", 7);
        // Coins 5 plus the reward gives 35. The run tally of 7 is replaced by 30, not raised to
        // 37. UnlockedLevel rises to level + 1 only when that is higher, and StoryIndex is set to
        // the level.
        Game.Get<LevelManager>("LevelManager").CompleteLevel();
        Assert.Equal(35, Game.Pref("Coins"));
        Assert.Equal(30, Game.Pref("CoinsEarnedThisRun"));
        Assert.Equal(unlockedAfter, Game.Pref("UnlockedLevel"));
        Assert.Equal(story, Game.Pref("StoryIndex"));
    }

    [Theory]
    [InlineData(1, 2, "Level2")]
    [InlineData(2, 3, "Level3")]
    [InlineData(3, 0, "menu")]
    public void StoryAfterALevelLeadsOn(int story, int nextLevel, string scene)
    {
        Game.Start("StoryScene", ("StoryIndex", story), ("NextLevel", nextLevel));
        // Ten seconds play the story out. Story 1 leads to Level2, story 2 to Level3, and story 3
        // with NextLevel 0 to the menu. None of them changes HasSeenPrologue from 0.
        Game.Do("wait 10");
        Assert.Equal(scene, Game.Scene);
        Assert.Equal(0, Game.Pref("HasSeenPrologue"));
    }

    [Fact]
    public void ShopRefusesTooFewCoinsAndTheTopLevelRaisesPricesAndWritesBonuses()
    {
        Game.Start("ShopScene", ("Coins", 20), ("DamageLevel", 5));
        // At DamageLevel 5 the Damage upgrade reports the top level. One Magazine purchase
        // succeeds and the second is refused, with the row showing level 1 and 14. Health then
        // spends the rest, and DamageBonus is written as 5 from the preset level.
        Game.Do("press <Mouse>/leftButton", "wait 0.1", "click Canvas/Damage");
        Assert.Contains("МАКСИМАЛЬНЫЙ УРОВЕНЬ", Game.Text("Canvas/TerminalText"));

        Game.Do("click Canvas/Magazine", "click Canvas/Magazine");
        Assert.Contains("НЕДОСТАТОЧНО МОНЕТ", Game.Text("Canvas/TerminalText"));
        Assert.Contains("[МАГАЗИН     УР.1   14 ]", Game.Text("Canvas/TerminalText"));
        Game.Do("click Canvas/Health");
        Assert.Contains("[ЖИЗНИ       УР.1   22]", Game.Text("Canvas/TerminalText"));
        Assert.Equal(0, Game.Pref("Coins"));
        Assert.Equal(1, Game.Pref("MagazineBonus"));
        Assert.Equal(1, Game.Pref("HealthBonus"));
        Assert.Equal(5, Game.Pref("DamageBonus"));

        Game.Do("click Canvas/Exit");
        Assert.Equal("menu", Game.Scene);
    }

    [Fact]
    public void ResetProgressKeepsCoinsAndHidesTheLockedLevels()
    {
        Game.Start("menu", ("UnlockedLevel", 3), ("Coins", 50));
        Game.Do("click Canvas/MainGroup/Play", "wait 0.3");
        Assert.True(Game.Find("Canvas/LevelSelect/Level3").activeSelf);
        // Reset hides Level2 and Level3 and leaves UnlockedLevel reading 1, with the default of 1
        // covering a removed key, while the coins are kept.
        Game.Do("click Canvas/LevelSelect/Reset");
        Assert.False(Game.Find("Canvas/LevelSelect/Level2").activeSelf);
        Assert.False(Game.Find("Canvas/LevelSelect/Level3").activeSelf);
        Assert.Equal(50, Game.Pref("Coins"));
        Assert.Equal(1, PlayerPrefs.GetInt("UnlockedLevel", 1));
    }
}
