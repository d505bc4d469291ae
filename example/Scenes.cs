/*
 * Builds every scene's objects in code and sets the fields that the game scripts read. Register
 * maps each scene name to a builder. When a scene loads, the host destroys the old roots and then
 * calls its builder, so each builder starts from an empty scene. Menu, Level, Shop and Story are
 * all built from the helpers at the end: Make creates and parents a GameObject, Ui gives it a
 * RectTransform, and Text and Button add labelled UI children. Level also builds an enemy prefab
 * and takes it out of the scene for the spawner to copy.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scene builders: each makes what its scene holds and wires the fields the inspector would.
/// Art is a blank placeholder.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Menu sets both each icon's layer and the icon mask, 1 &lt;&lt; 8 = 256, from this one
    /// constant, so the two stay matched.
    /// </summary>
    public const int IconLayer = 8;

    public static void Register()
    {
        // These names must match the ones passed to SceneManager.LoadScene. Loading a name that
        // was never registered only logs an error and keeps the current scene.
        EngineHost.RegisterScene("menu", Menu);
        for (int n = 1; n <= 3; n++)
        {
            // Each iteration gets its own copy of the counter for the lambda to capture. A C#
            // for-loop variable is shared by all iterations and ends at 4, so capturing n would
            // make all three scenes call Level(4).
            int level = n;
            EngineHost.RegisterScene("Level" + level, () => Level(level));
        }
        EngineHost.RegisterScene("ShopScene", Shop);
        EngineHost.RegisterScene("StoryScene", Story);
    }

    static void Menu()
    {
        // The first-person scripts, the mouse look and the weapon holder all hang off this camera,
        // and the weapon is its child so that it turns with the view.
        GameObject cameraObject = Make("Main Camera", null, typeof(Camera));
        var firstPerson = cameraObject.AddComponent<MenuFirstPersonShooter>();
        firstPerson.mouseLook = cameraObject.AddComponent<MouseLook>();
        GameObject weapon = Make("WeaponHolder", cameraObject.transform);
        // The weapon sits 0.3 right, 0.3 down and 0.6 ahead in the camera's local space. Level
        // uses the same offset for its weapon.
        weapon.transform.localPosition = new Vector3(0.3f, -0.3f, 0.6f);
        firstPerson.weaponHolder = weapon;
        firstPerson.weaponAnimator = weapon.AddComponent<Animator>();
        firstPerson.shootSound = weapon.AddComponent<AudioSource>();

        GameObject gun = Make("MenuGun");
        gun.transform.position = new Vector3(1f, -0.5f, 3f);
        var gunShoot = gun.AddComponent<MenuGunShoot>();
        gunShoot.gunAnimator = gun.AddComponent<Animator>();
        gunShoot.shootSound = gun.AddComponent<AudioSource>();

        // Icon 1 straight ahead, icon 2 a turn of 30 degrees right, icon 3 as far left.
        GameObject icons = Make("LevelIcons");
        firstPerson.levelSelectionRoot = icons;
        // Only bit 8 is set, which matches the layer given to each icon below.
        firstPerson.iconLayerMask = 1 << IconLayer;
        firstPerson.levelIcons = new Transform[3];
        float[] turns = { 0f, 30f, -30f };
        for (int i = 0; i < 3; i++)
        {
            GameObject icon = Make("Icon" + (i + 1), icons.transform, typeof(SpriteRenderer), typeof(IconHover3D));
            icon.layer = IconLayer;
            // A sphere collider of radius 1 gives raycasts along the view something to hit on each
            // icon.
            icon.AddComponent<SphereCollider>().radius = 1f;
            // Rotating (0, 0, 10) about the y axis keeps each icon 10 units from the origin. At 30
            // degrees it lands at about (5, 0, 8.66), and at -30 degrees at about (-5, 0, 8.66).
            icon.transform.position = Quaternion.Euler(0f, turns[i], 0f) * new Vector3(0f, 0f, 10f);
            firstPerson.levelIcons[i] = icon.transform;
        }

        // Every panel and button below is a child of this root, so Program.Find reaches them by
        // paths such as Canvas/MainMenuPanel/Play.
        Transform canvas = Canvas();
        firstPerson.crosshair = Ui("Crosshair", canvas);
        firstPerson.crosshair.AddComponent<Image>();
        firstPerson.blackOverlay = Ui("BlackOverlay", canvas).AddComponent<Image>();
        firstPerson.mainMenuPanel = Ui("MainMenuPanel", canvas);
        // The first-person panel and the MenuManager group each get their own Play and Quit
        // buttons, at Canvas/MainMenuPanel/... and Canvas/MainGroup/... respectively.
        Button(firstPerson.mainMenuPanel.transform, "Play", "Играть", firstPerson.OnPlayClick);
        Button(firstPerson.mainMenuPanel.transform, "Quit", "Выход", firstPerson.OnQuitClick);

        var menu = Make("MenuManager").AddComponent<MenuManager>();
        menu.mainMenuGroup = Ui("MainGroup", canvas);
        Button(menu.mainMenuGroup.transform, "Play", "Играть", menu.OnPlayClick);
        Button(menu.mainMenuGroup.transform, "Settings", "Настройки", menu.OnSettingsClick);
        Button(menu.mainMenuGroup.transform, "Quit", "Выход", menu.OnQuitClick);
        menu.levelSelectGroup = Ui("LevelSelect", canvas);
        menu.levelButtons = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // This is copied per iteration for the same capture reason as in Register, so button i
            // calls LoadLevel(i + 1).
            int level = i + 1;
            // levelButtons holds GameObjects, but Button returns the component, hence .gameObject.
            menu.levelButtons[i] = Button(menu.levelSelectGroup.transform, "Level" + level, "Уровень " + level, () => menu.LoadLevel(level)).gameObject;
        }
        Button(menu.levelSelectGroup.transform, "Back", "Назад", menu.BackToMainMenu);
        Button(menu.levelSelectGroup.transform, "Reset", "Сбросить прогресс", menu.ResetProgress);
    }

    static void Level(int number)
    {
        // The player's camera, PlayerHealth and Shooter all share this one object, which again has
        // the name Main Camera.
        GameObject player = Make("Main Camera", null, typeof(Camera));
        var health = player.AddComponent<PlayerHealth>();
        var shooter = player.AddComponent<Shooter>();
        health.shooter = shooter;
        health.mouseLook = player.AddComponent<MouseLook>();
        GameObject weapon = Make("Weapon", player.transform);
        weapon.transform.localPosition = new Vector3(0.3f, -0.3f, 0.6f);
        health.weaponSway = weapon.AddComponent<WeaponSway>();
        shooter.weaponAnimator = weapon.AddComponent<Animator>();
        shooter.shootSound = weapon.AddComponent<AudioSource>();
        shooter.muzzleFlashLight = Make("MuzzleFlash", weapon.transform).AddComponent<Light>();
        shooter.muzzleFlashLight.enabled = false;

        Transform canvas = Canvas();
        shooter.killCounterText = Text(canvas, "KillText", "Убито: 0");
        shooter.ammoText = Text(canvas, "AmmoText", "");
        GameObject flash = Ui("DamageFlash", canvas);
        flash.AddComponent<Image>();
        health.damageFlash = flash.AddComponent<DamageFlash>();
        // PlayerHealth never receives this overlay. It goes to LevelManager below.
        Image overlay = Ui("BlackOverlay", canvas).AddComponent<Image>();
        health.deathScreen = Ui("DeathScreen", canvas);
        Text(health.deathScreen.transform, "CoinsEarnedText", "");
        Text(health.deathScreen.transform, "TotalCoinsText", "");
        Button(health.deathScreen.transform, "Shop", "Магазин", health.GoToShop);
        Button(health.deathScreen.transform, "Restart", "Заново", health.RestartGame);
        Button(health.deathScreen.transform, "Menu", "Меню", health.GoToMainMenu);

        var levelManager = Make("LevelManager").AddComponent<LevelManager>();
        // The builder's argument is the level number, so the scene registered as Level2 builds
        // with currentLevel 2.
        levelManager.currentLevel = number;
        levelManager.blackOverlay = overlay;

        // Spawn points straight ahead: a shot straight ahead meets the nearest enemy.
        var spawner = Make("Spawner").AddComponent<Spawner>();
        spawner.spawnPoints = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            spawner.spawnPoints[i] = Make("SpawnPoint" + (i + 1), spawner.transform).transform;
            // Point i sits at z = 15 + 5i, giving 15 and 20, both children of the spawner.
            spawner.spawnPoints[i].position = new Vector3(0f, 0f, 15f + 5f * i);
        }
        // The enemy prefab is built last and removed from the scene, so it is never started or
        // updated itself.
        spawner.enemyPrefab = EnemyPrefab();

        GameObject lamp = Make("Lamp", null, typeof(Light));
        lamp.transform.position = new Vector3(0f, 3f, 5f);
        // The lamp's light starts off. LightFlicker receives this same Light component as its
        // target.
        lamp.GetComponent<Light>().enabled = false;
        lamp.AddComponent<LightFlicker>().targetLight = lamp.GetComponent<Light>();
    }

    static GameObject EnemyPrefab()
    {
        // The floating text becomes a prefab before the enemy is given a reference to it, so
        // neither of the two sits in the scene tree.
        GameObject text = Make("FloatingText", null, typeof(RectTransform), typeof(TextMeshProUGUI), typeof(FloatingTextFixed));
        EngineHost.MakePrefab(text);
        GameObject enemy = Make("Enemy", null, typeof(NavMeshAgent), typeof(Animator));
        // Smaller than the agent's stopping distance, so the player stays outside it.
        enemy.AddComponent<SphereCollider>().radius = 0.4f;
        enemy.AddComponent<Enemy3D>().floatingTextPrefab = text;
        EngineHost.MakePrefab(enemy);
        return enemy;
    }

    static void Shop()
    {
        var shop = Make("Terminal").AddComponent<MobileTerminalShop>();
        Transform canvas = Canvas();
        shop.terminalText = Text(canvas, "TerminalText", "");
        // The four shop buttons get no listener here and are only handed to MobileTerminalShop as
        // fields. Exit is the only button wired to a method.
        shop.damageButton = Button(canvas, "Damage", "Урон", null);
        shop.magazineButton = Button(canvas, "Magazine", "Магазин", null);
        shop.healthButton = Button(canvas, "Health", "Жизни", null);
        shop.continueButton = Button(canvas, "Continue", "Продолжить", null);
        Button(canvas, "Exit", "Завершить сеанс", shop.GoToMainMenu);
    }

    static void Story()
    {
        // The AudioSource is created with the object so that the GetComponent on the next line
        // finds it.
        var story = Make("StoryManager", null, typeof(AudioSource)).AddComponent<StoryManager>();
        story.ambientSource = story.GetComponent<AudioSource>();
        Transform canvas = Canvas();
        story.storyImage = Ui("StoryImage", canvas).AddComponent<Image>();
        story.storyText = Text(canvas, "StoryText", "");
        story.prologueSlides = Slides("Пролог");
        story.afterLevel1Slides = Slides("После уровня 1");
        story.afterLevel2Slides = Slides("После уровня 2");
        story.endingSlides = Slides("Концовка");
    }

    /// <summary>
    /// Each title gets two slides. Only the first carries an ambient clip, named after the title,
    /// so the second slide's ambientSound stays null.
    /// </summary>
    static StorySlide[] Slides(string title)
    {
        return new[]
        {
            new StorySlide { text = title + ": слайд 1", ambientSound = new AudioClip { name = title } },
            new StorySlide { text = title + ": слайд 2" }
        };
    }

    /// <summary>
    /// The GameObject constructor adds the listed component types. A null parent leaves the object
    /// at the scene root. Otherwise worldPositionStays false keeps its transform as local values
    /// under the parent, so any position set afterwards, as in Menu and Level, is local.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Ui(string name, Transform parent) => Make(name, parent, typeof(RectTransform));

    /// <summary>
    /// Each call makes a separate root named Canvas. Every builder calls it once, which keeps the
    /// Canvas/... paths unambiguous for Find.
    /// </summary>
    static Transform Canvas() => Make("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform;

    static TextMeshProUGUI Text(Transform parent, string name, string text)
    {
        var component = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        component.text = text;
        return component;
    }

    /// <summary>
    /// A null onClick leaves the button with no listener. The caption is a child text named Label,
    /// so it shows under PATH/Label.
    /// </summary>
    static Button Button(Transform parent, string name, string label, UnityAction onClick)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (onClick != null)
            button.onClick.AddListener(onClick);
        Text(go.transform, "Label", label);
        return button;
    }
}
