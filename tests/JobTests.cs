/*
 * Plays each feature of the game end to end through the Game helpers. Every test starts a fresh
 * scene with its own PlayerPrefs file, sends the typed commands a player would give (click, press,
 * look, wait), and asserts on scene objects, on-screen text and saved prefs. Where a second run is
 * needed, as for Quit, Game.Start is called again, and it resets the engine host first.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each job of the game, from the start's scenes and typed commands.
/// </summary>
public class JobTests
{
    [Fact]
    public void ButtonMenuSwitchesGroupsAndLoadsAnUnlockedLevel()
    {
        Game.Start();
        Game.Do("click Canvas/MainGroup/Play", "wait 0.3");
        Assert.False(Game.Find("Canvas/MainGroup").activeSelf);
        Assert.True(Game.Find("Canvas/LevelSelect/Level1").activeInHierarchy);
        Assert.False(Game.Find("Canvas/LevelSelect/Level2").activeSelf);

        Game.Do("click Canvas/LevelSelect/Back", "wait 0.3");
        Assert.True(Game.Find("Canvas/MainGroup").activeSelf);
        Assert.False(Game.Find("Canvas/LevelSelect").activeSelf);

        // Settings is checked by what it prints: Console.Out is swapped for a StringWriter only
        // around the click and restored before the assert.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        Game.Do("click Canvas/MainGroup/Settings");
        Console.SetOut(console);
        Assert.Contains("Настройки", log.ToString());

        Game.Do("click Canvas/MainGroup/Play", "wait 0.3", "click Canvas/LevelSelect/Level1");
        Assert.Equal("Level1", Game.Scene);
        Assert.Equal(1, Game.Pref("CurrentLevel"));

        Game.Start();
        Game.Do("click Canvas/MainGroup/Quit");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void FirstPersonMenuStopsTheMenuGunTintsIconsAndShootsIntoALevel()
    {
        Game.Start();
        Animator menuGun = Game.Get<Animator>("MenuGun");
        Game.Do("click Canvas/MainMenuPanel/Play", "wait 2");
        Assert.True(Game.Find("Canvas/Crosshair").activeSelf);
        // The menu gun's Fire triggers are counted after Play and again ten seconds later; equal
        // counts show that it stopped firing once the first-person menu took over.
        int shots = menuGun.TriggerCount("Fire");
        Game.Do("wait 10");
        Assert.Equal(shots, menuGun.TriggerCount("Fire"));

        Assert.Equal(Color.yellow, Game.Get<SpriteRenderer>("LevelIcons/Icon1").color);
        // Turning the view by 100 moves the yellow highlight from Icon1 to Icon2, and a shot at it
        // then loads Level2.
        Game.Do("look 100 0", "wait 0.1");
        Assert.Equal(Color.white, Game.Get<SpriteRenderer>("LevelIcons/Icon1").color);
        Assert.Equal(Color.yellow, Game.Get<SpriteRenderer>("LevelIcons/Icon2").color);

        Game.Do("press <Mouse>/leftButton", "wait 1");
        Assert.Equal("Level2", Game.Scene);
        Assert.Equal(2, Game.Pref("CurrentLevel"));

        Game.Start();
        Game.Do("click Canvas/MainMenuPanel/Quit");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void ShootingReloadsKillsAndTheViewSways()
    {
        Game.Start("Level1");
        Game.SetEnemies(enemy => enemy.dropChance = 0f);
        // Ammo reads magazine / reserve. Drops are off here, so the reserve changes only by
        // reloading.
        Assert.Equal("6 / 12", Game.Text("Canvas/AmmoText"));

        Game.Do("press <Mouse>/leftButton");
        Assert.Equal("5 / 12", Game.Text("Canvas/AmmoText"));
        Assert.True(Game.Get<Light>("Main Camera/Weapon/MuzzleFlash").enabled);
        Game.Do("press <Mouse>/leftButton");
        Assert.Equal("Убито: 1", Game.Text("Canvas/KillText"));
        Assert.True(Game.Pref("Coins") > 0);

        // Two shots leave 4 in the magazine, so the reload moves 2 from the reserve and 4 / 12
        // becomes 6 / 10 once the 1.6 s have passed.
        Game.Do("press <Keyboard>/r", "wait 1.6");
        Assert.Equal("6 / 10", Game.Text("Canvas/AmmoText"));

        Game.Do("look 60 0");
        Assert.True(Game.Find("Main Camera").transform.forward.x > 0.1f);
        Assert.True(Game.Find("Main Camera/Weapon").transform.localPosition.x < 0.3f);
    }

    [Fact]
    public void EnemiesComeInAWaveDieFromShotsDropAndHitThePlayer()
    {
        Game.Start("Level1");
        Game.SetEnemies(enemy => enemy.dropChance = 1f);
        Game.Do("wait 1");
        Assert.Equal(3, Game.Enemies);

        // Two shots kill one enemy. The magazine drops from 6 to 4, and the reserve of 12 gains a
        // drop of 2 or 3, giving 14 or 15.
        Game.WaitAndShoot(2);
        Assert.Equal(2, Game.Enemies);
        Assert.Matches(@"^\+[23] патрона$", Game.Text("Canvas/FloatingText(Clone)"));
        Assert.Matches(@"^4 / 1[45]$", Game.Text("Canvas/AmmoText"));
        Assert.True(Game.Pref("Coins") > 0);

        Game.Do("wait 4");
        Assert.True(Game.Get<Image>("Canvas/DamageFlash").color.a > 0f);
    }

    [Fact]
    public void DeathShowsCoinsStopsTimeAndControlsUntilTheShop()
    {
        // Eight idle seconds let the enemies kill the player. The run earned 0, the total keeps
        // the 4 preset coins, and time is stopped.
        Game.Start("Level1", ("Coins", 4));
        Game.Do("wait 8");
        Assert.True(Game.Find("Canvas/DeathScreen").activeSelf);
        Assert.Equal("Заработано: 0 🪙", Game.Text("Canvas/DeathScreen/CoinsEarnedText"));
        Assert.Equal("Всего монет: 4 🪙", Game.Text("Canvas/DeathScreen/TotalCoinsText"));
        Assert.Equal(0f, Time.timeScale);

        // Fire, reload and look are all tried while dead; no weapon trigger is set and the camera
        // still faces straight ahead.
        Game.Do("press <Mouse>/leftButton", "press <Keyboard>/r", "look 100 0");
        Animator weapon = Game.Get<Animator>("Main Camera/Weapon");
        Assert.Equal(0, weapon.TriggerCount("Fire") + weapon.TriggerCount("Reload"));
        Assert.Equal(0f, Game.Find("Main Camera").transform.forward.x);

        Game.Do("click Canvas/DeathScreen/Shop");
        Assert.Equal("ShopScene", Game.Scene);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void CompletingALevelPaysUnlocksStopsSpawningAndFadesToTheStory()
    {
        Game.Start("Level1");
        // Three kills finish the level and enemies come every 0.5 s, so six shots, two per kill,
        // complete it.
        Game.Get<LevelManager>("LevelManager").enemiesToComplete = 3;
        Game.Get<Spawner>("Spawner").spawnInterval = 0.5f;
        Game.SetEnemies(enemy => enemy.dropChance = 0f);
        Game.WaitAndShoot(6);
        Assert.Equal("Убито: 3", Game.Text("Canvas/KillText"));

        // The count taken at completion must hold for 1.2 s, showing that spawning stopped, while
        // the overlay has faded fully to black.
        int alive = Game.Enemies;
        Game.Do("wait 1.2");
        Assert.Equal(alive, Game.Enemies);
        Assert.Equal(1f, Game.Get<Image>("Canvas/BlackOverlay").color.a);
        Assert.Equal(16, Game.Pref("CoinsEarnedThisRun"));
        Assert.True(Game.Pref("Coins") > 16);
        Assert.Equal(2, Game.Pref("UnlockedLevel"));

        Game.Do("wait 0.5");
        Assert.Equal("StoryScene", Game.Scene);
    }

    [Fact]
    public void ThePrologueFromTheMenuPlaysItsSlidesThenLevel1()
    {
        Game.Start();
        // Shooting Icon1 while HasSeenPrologue is unset leads to the story scene rather than
        // straight to Level1.
        Game.Do("click Canvas/MainMenuPanel/Play", "wait 2", "press <Mouse>/leftButton", "wait 1");
        Assert.Equal("StoryScene", Game.Scene);
        Assert.Equal("Пролог: слайд 1", Game.Text("Canvas/StoryText"));
        Assert.Equal(1, Game.Get<AudioSource>("StoryManager").playCount);

        // Each slide lasts five seconds. After the second slide, the prologue is marked as seen
        // and Level1 loads.
        Game.Do("wait 5");
        Assert.Equal("Пролог: слайд 2", Game.Text("Canvas/StoryText"));
        Game.Do("wait 5");
        Assert.Equal("Level1", Game.Scene);
        Assert.Equal(1, Game.Pref("HasSeenPrologue"));
    }

    [Fact]
    public void ShopPrintsSellsAnUpgradeThatTakesEffectInTheSavedLevel()
    {
        Game.Start("ShopScene", ("Coins", 100), ("CurrentLevel", 2));
        Assert.False(Game.Find("Canvas/Damage").activeSelf);
        Game.Do("press <Mouse>/leftButton", "wait 0.1");
        Assert.True(Game.Find("Canvas/Damage").activeSelf);
        Assert.Contains("[МОНЕТ: 100]", Game.Text("Canvas/TerminalText"));

        // Damage costs 10 of the 100 coins and sets DamageBonus to 1. With that bonus, one shot
        // kills in Level2, which Continue loads from the saved CurrentLevel.
        Game.Do("click Canvas/Damage");
        Assert.Equal(90, Game.Pref("Coins"));
        Assert.Equal(1, Game.Pref("DamageBonus"));
        Assert.Contains("[УРОН        УР.1   18]", Game.Text("Canvas/TerminalText"));

        Game.Do("click Canvas/Continue");
        Assert.Equal("Level2", Game.Scene);
        Game.WaitAndShoot(1);
        Assert.Equal("Убито: 1", Game.Text("Canvas/KillText"));

        // After dying and going back to the shop, Damage still reads level 1, so the purchase was
        // saved.
        Game.Do("wait 8", "click Canvas/DeathScreen/Shop", "press <Mouse>/leftButton", "wait 0.1");
        Assert.Contains("[УРОН        УР.1   18]", Game.Text("Canvas/TerminalText"));
    }

    [Fact]
    public void TheLampFlashesAfterARandomPause()
    {
        Game.Start("Level1");
        Light lamp = Game.Get<Light>("Lamp");
        int frames = 0;
        while (!(lamp.enabled && lamp.intensity == 5f) && frames++ < 6 * 60) EngineHost.Frame();
        Assert.InRange(frames, 2 * 60 - 2, 6 * 60);
        Game.Do("wait 0.2");
        Assert.False(lamp.enabled);
    }
}
