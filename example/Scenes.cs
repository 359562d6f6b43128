// What the Unity scene and prefab files would hold, built in code: the scenes "Splash" and "Main",
// the prefabs under their Resources paths and blank placeholder sprites and sounds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds from code the assets, prefabs and scene contents that the game loads by name; every
/// object is made through the small helpers below so size, collider and sprite stay consistent.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each character becomes its own sprite named by that character, which is how ScreenText turns
    /// letter images back into text; the two sets differ only in their punctuation and symbols.
    /// </summary>
    const string DefaultGlyphs = "ABCDEFGHIJKLMNOPQRSTUVWXYZ%!?@#/1234567890";
    const string CompactGlyphs = "ABCDEFGHIJKLMNOPQRSTUVWXYZ.,!?1234567890:-";

    /// <summary>Registers the assets, prefabs and both scenes with Host.</summary>
    public static void Register()
    {
        // All glyphs share one asset path, so a LoadAll on that path returns the whole font.
        foreach (var c in DefaultGlyphs) Host.AddAsset("Images/kromifontti", Blank(c.ToString(), 0.5f, 0.6f));
        foreach (var c in CompactGlyphs) Host.AddAsset("Images/secondary_font", Blank(c.ToString(), 0.5f, 0.6f));
        foreach (var name in new[] { "chili", "time", "wave" }) Host.AddAsset("Images/powerups", Blank(name, 1, 1));
        Host.AddAsset("Images/coinsbutton", Blank("coinsbutton", 1, 1));
        foreach (var name in new[] { "chili", "time", "wave" }) Clip(name, 1);
        // Every song named by any level gets a 30-second clip; Clip adds each name only once, so a
        // song used by several levels is shared.
        foreach (var song in LevelData.Instance.Levels.SelectMany(l => l.Songs)) Clip(song, 30);
        Host.MakeAssets(Prefabs);
        // The builders run when a scene is loaded, after the prefabs exist, so their
        // Resources.Load calls find them; Program starts with Splash.
        Host.AddScene("Splash", BuildSplash);
        Host.AddScene("Main", BuildMain);
    }

    static Sprite Blank(string name, float width, float height) { return new Sprite(name, new Vector2(width, height)); }

    /// <summary>
    /// Loading first makes repeated names share one clip, e.g. "splash1" asked for by both the
    /// splash prefab and the player; the length from the first request wins.
    /// </summary>
    static AudioClip Clip(string name, float length)
    {
        var clip = Resources.Load<AudioClip>("Audio/" + name);
        if (clip == null) Host.AddAsset("Audio/" + name, clip = new AudioClip(name, length));
        return clip;
    }

    /// <summary>
    /// Clips made here are one second long unless the name was registered earlier with another
    /// length.
    /// </summary>
    static List<AudioClip> Clips(params string[] names) { return names.Select(n => Clip(n, 1)).ToList(); }

    /// <summary>
    /// The position is a world position, so callers place children by adding the parent's
    /// coordinates themselves, as the limbs do with -10 + x.
    /// </summary>
    static GameObject Obj(string name, Vector3 position, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// The setter runs straight after the component is added, and the component is returned so
    /// calls can chain, e.g. Add&lt;Button&gt;(pause).onClick.
    /// </summary>
    static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        var c = go.AddComponent<T>();
        if (set != null) set(c);
        return c;
    }

    /// <summary>
    /// The sprite takes the object's name and the given world size, centred on the object.
    /// </summary>
    static SpriteRenderer Look(GameObject go, float width, float height)
    {
        return Add<SpriteRenderer>(go, r => r.sprite = Blank(go.name, width, height));
    }

    /// <summary>
    /// Triggers report overlaps without blocking movement; buoys, coins, nets and the blade use
    /// them.
    /// </summary>
    static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false)
    {
        return Add<BoxCollider2D>(go, b => { b.size = new Vector2(width, height); b.isTrigger = trigger; });
    }

    /// <summary>
    /// Gravity defaults to 0, so most bodies float in place; the bubble's negative scale makes it
    /// rise and the player's 10 makes it fall fast.
    /// </summary>
    static Rigidbody2D Body(GameObject go, float gravityScale = 0, bool kinematic = false)
    {
        return Add<Rigidbody2D>(go, b => { b.gravityScale = gravityScale; b.isKinematic = kinematic; });
    }

    static Animator Animated(GameObject go, string clip, float length)
    {
        return Add<Animator>(go, a => a.clip = new AnimationClip(clip, length));
    }

    /// <summary>
    /// The object is named by its Resources path and registered there, so Resources.Load with that
    /// path, e.g. "Cloud", returns it.
    /// </summary>
    static GameObject Prefab(string path, Vector3 position, params Type[] components)
    {
        var go = Obj(path, position, null, components);
        Host.AddAsset(path, go);
        return go;
    }

    /// <summary>
    /// Anchors are fractions of the parent rectangle; (0,0) to (1,1) stretches the element over the
    /// whole parent.
    /// </summary>
    static GameObject Ui(string name, Transform parent, Vector2 anchorMin, Vector2 anchorMax)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        var rt = (RectTransform)go.transform;
        rt.anchorMin = anchorMin;
        rt.anchorMax = anchorMax;
        return go;
    }

    static Text Label(GameObject go, string text) { return Add<Text>(go, t => t.text = text); }

    /// <summary>
    /// Without a parent the obstacle is a stand-alone prefab registered under its name; with one it
    /// is only a child, as Can and Bottle are under Junk. Sprite and collider share one size and
    /// the body has no gravity.
    /// </summary>
    static T Obstacle<T>(string name, float y, float width, float height, bool trigger, Action<T> set, Transform parent = null) where T : Obstacle
    {
        var go = parent == null ? Prefab(name, new Vector3(0, y)) : Obj(name, new Vector3(0, y), parent);
        Look(go, width, height);
        Box(go, width, height, trigger);
        Body(go);
        return Add<T>(go, o =>
        {
            // The defaults, no cause of death and a bump sound, are set before the callback so it
            // can replace them, as Coin does with its own sound.
            o.CauseOfDeath = Player.CauseOfDeath.None;
            o.HitSounds = Clips("bump");
            set(o);
        });
    }

    static void Prefabs()
    {
        var splash = Prefab("loiskahdus", new Vector3(0, 0));
        Look(splash, 2, 1);
        Animated(splash, "splash", 0.4f);
        // The splash effect removes itself once its 0.4-second animation finishes.
        Add<WhenAnimationComplete>(splash, w => w.Action = WhenAnimationComplete.ActionType.DestroyObject);
        Add<AudioSource>(splash);
        Add<RandomAudio>(splash, r => r.Clips = Clips("splash1", "splash2"));

        // ScreenText looks for images named "LetterLabel(Clone)", the Unity name of an instance of
        // this prefab.
        var letter = Prefab("LetterLabel", Vector3.zero, typeof(RectTransform));
        Add<Image>(letter);

        var button = Prefab("PowerupButtonModel", Vector3.zero, typeof(RectTransform));
        var rt = (RectTransform)button.transform;
        // The model button spans 1% to 8% of the width and the bottom fifth of the height; its
        // Icon child fills it.
        rt.anchorMin = new Vector2(0.01f, 0);
        rt.anchorMax = new Vector2(0.08f, 0.2f);
        Add<Button>(button);
        Add<Image>(Ui("Icon", button.transform, Vector2.zero, new Vector2(1, 1)));

        var bubble = Prefab("Bubble", Vector3.zero);
        Look(bubble, 0.3f, 0.3f);
        Box(bubble, 0.3f, 0.3f, true);
        Body(bubble, -0.3f);
        Add<Bubble>(bubble);

        var particle = Prefab("SpeedBurstParticle", Vector3.zero);
        Body(particle);
        Add<DestroyWhenOutOfView>(particle);
        Look(particle, 0.2f, 0.2f);

        var carnage = Prefab("Carnage", Vector3.zero);
        Add<OneShotAnimation>(carnage);
        var gore = Obj("Gore", Vector3.zero, carnage.transform);
        Look(gore, 3, 3);
        Animated(gore, "carnage", 0.6f);

        var explosion = Prefab("Explosion", Vector3.zero);
        Look(explosion, 3, 3);
        // Explosion settings: radius 4, force 20. The object also destroys itself when its
        // 0.5-second animation ends.
        Add<Explosion>(explosion, e => { e.Radius = 4; e.Force = 20; });
        Animated(explosion, "explosion", 0.5f);
        Add<WhenAnimationComplete>(explosion, w => w.Action = WhenAnimationComplete.ActionType.DestroyObject);

        // Success and Failure at z -1 sit nearer the camera at z -10 than play objects at z 0; the
        // cloud at z 2 lies behind them.
        Look(Prefab("Success", new Vector3(0, 0, -1)), 6, 2);
        Look(Prefab("Failure", new Vector3(0, 0, -1)), 6, 2);
        Look(Prefab("Cloud", new Vector3(0, 7, 2)), 20, 3);

        Obstacle<Obstacle>("Buoy", 0.3f, 1, 1.5f, true, o => { o.Speed = 1; o.MoneyOnBypass = 10; });
        Obstacle<Obstacle>("Coin", -2, 0.6f, 0.6f, true, o => { o.MoneyOnHit = 25; o.DestroyOnContact = true; o.HitSounds = Clips("coin"); });
        // The mine is the only obstacle here with a solid collider that also kills: it crashes the
        // player, shows "BOOM!" and creates the Explosion prefab by name.
        Obstacle<Obstacle>("Mine", -2.5f, 1, 1, false, o =>
        {
            o.Speed = 1;
            o.CauseOfDeath = Player.CauseOfDeath.Crash;
            o.TextOnHit = "BOOM!";
            o.CreatePrefabOnHit = "Explosion";
            o.HitSounds = Clips("boom");
        });
        Obstacle<Obstacle>("Net", -2.5f, 1.5f, 1.5f, true, o => { o.CauseOfDeath = Player.CauseOfDeath.Entangle; o.TextOnHit = "TANGLED!"; });
        // The crate receives its explosion as an object, unlike the mine's name string, and its
        // contents as the names of two Coin prefabs.
        Obstacle<BreakingObstacle>("Crate", -2, 1.2f, 1.2f, false, o =>
        {
            o.Speed = 1;
            o.MoneyOnHit = 10;
            o.CrashingAcceleration = 400;
            o.ExplosionPrefab = explosion;
            o.ContentPrefabs = new[] { "Coin", "Coin" };
        });
        Obstacle<SeaCreature>("Fish", -2, 1.2f, 0.8f, false, o => { o.Speed = 3; o.MoneyOnHit = 15; });
        Obstacle<ConsumableObstacle>("Chili", -2, 0.8f, 0.8f, true, o => { o.Type = Consumable.Type.SpeedBurst; o.DestroyOnContact = true; });
        Obstacle<Obstacle>("Wave", 0.5f, 3, 2, true, o => { o.Speed = 6; o.MoneyOnBypass = 100; });
        // Junk is a prefab with only the Can and Bottle children below it, and it carries the tag
        // as it stands.
        var junk = Prefab("Junk", Vector3.zero);
        junk.tag = "SpawnRandomChild";
        Obstacle<Obstacle>("Can", -2, 0.5f, 0.7f, true, o => { o.Speed = 2; o.MoneyOnBypass = 5; }, junk.transform);
        Obstacle<Obstacle>("Bottle", 0.2f, 0.4f, 1, true, o => { o.Speed = 2; o.MoneyOnBypass = 5; }, junk.transform);
    }

    /// <summary>
    /// Splash switches to Main after 2 seconds, or sooner on a tap.
    /// </summary>
    static void BuildSplash()
    {
        Add<SceneLoader>(new GameObject("SceneLoader"), s =>
        {
            s.AutomaticallyLoadSceneAfter = 2;
            s.SceneToLoad = "Main";
            s.TapToLoad = true;
        });
    }

    static void BuildMain()
    {
        var game = new GameObject("Game");
        Add<Game>(game);
        Add<Controls>(game);
        Add<Music>(game, m => { m.SuccessFanfare = Clip("fanfare_success", 2); m.FailureFanfare = Clip("fanfare_failure", 2); });
        Add<EventSystem>(new GameObject("EventSystem"));
        Add<Ads>(new GameObject("Ads"));

        var cam = Obj("Main Camera", new Vector3(0, 0, -10));
        // The tag is what the engine's Camera.main searches for, so the objects using the main
        // camera find this one.
        cam.tag = "MainCamera";
        Add<Camera>(cam);
        Add<MainCamera>(cam, m => m.MinSoftBoundDistance = 16);
        Add<ScreenTilt>(cam, s => s.OrthographicWidth = 10);
        Add<ObjectManager>(cam, o =>
        {
            // Clouds move at half the camera's speed, and the success and failure prefabs come
            // from the assets made in Prefabs.
            o.Backgrounds = new[] { new ObjectManager.BackgroundObject { Prefab = Resources.Load<GameObject>("Cloud"), CameraRelativeSpeed = 0.5f } };
            o.SuccessPrefab = Resources.Load<GameObject>("Success");
            o.FailurePrefab = Resources.Load<GameObject>("Failure");
        });
        // Menu Camera is only a position, with no Camera component.
        Obj("Menu Camera", new Vector3(-30, 3, -10));

        var background = Obj("Background", new Vector3(0, 5, 5));
        Look(background, 60, 20);
        Add<UseLevelColor>(background, u => u.ColorType = "Sky");
        // The water box, 100 tall and centred at y -50, spans y -100 to 0, so the surface is at y
        // 0; the air box centred at 50 spans 0 to 100.
        var water = Obj("Water", new Vector3(0, -50, 1));
        Look(water, 100000, 100);
        Box(water, 100000, 100, true);
        Add<Environment>(water, e => e.Type = Environment.EnvironmentType.Water);
        Add<UseLevelColor>(water, u => { u.ColorType = "Water"; u.FlashWhenLevelComplete = true; });
        var air = Obj("Air", new Vector3(0, 50, 1));
        Box(air, 100000, 100, true);
        Add<Environment>(air, e => e.Type = Environment.EnvironmentType.Air);

        // The boat starts at x 30, 40 units ahead of the player at x -10.
        var boat = Obj("Boat", new Vector3(30, 0.5f));
        Add<Boat>(boat);
        Body(boat);
        Box(boat, 8, 2);
        Look(boat, 8, 2);
        Add<Accelerator>(boat, a => { a.InitialForce = 5; a.ForceIncreaseSpeed = 5; a.MaxSpeed = 8; a.SpeedScalesWithLevels = true; });
        Add<ResetAtGameStart>(boat);
        // The blade sits 5 units behind the boat's centre; its 4.5-tall trigger spans y -4 to 0.5.
        var blade = Obj("Blade", new Vector3(25, -1.75f), boat.transform);
        Box(blade, 1, 4.5f, true);
        Add<SparkleGenerator>(blade);
        Add<Propeller>(blade);
        Add<BubbleSource>(blade, b => { b.BubblesPerSecond = 5; b.SpawnArea = new Rect(-0.5f, -2, 1, 4); });
        Look(Obj("Arrow", new Vector3(25, 2), boat.transform), 0.5f, 1);
        // The arrow is found again by name to attach its component, so it must stay named "Arrow".
        boat.transform.Find("Arrow").gameObject.AddComponent<PropellerArrow>();

        var player = Obj("Player", new Vector3(-10, 2));
        Add<Player>(player, p =>
        {
            p.MaxDepth = -2;
            p.BoostedSpeedMultiplier = 2;
            p.SpeedBurstParticle = Resources.Load<GameObject>("SpeedBurstParticle");
            p.SpeedBurstParticleSpawnRate = 20;
            p.SpeedBurstParticleSpawnAreaRadius = 1;
            p.JumpSounds = Clips("jump");
            p.DismembermentSounds = Clips("scream1", "scream2");
            p.DecapitationSounds = Clips("decapitation");
            p.SplashSounds = Clips("splash1");
            p.CarnagePrefabs = new List<GameObject> { Resources.Load<GameObject>("Carnage") };
            p.SwimSound = Clip("swim", 1);
        });
        Body(player, 10);
        Box(player, 2, 1);
        Add<Accelerator>(player, a => { a.InitialForce = 20; a.ForceIncreaseSpeed = 20; a.MaxSpeed = 12; });
        Animated(player, "swim", 1);
        Add<AudioSource>(player, a => a.playOnAwake = false);
        Add<ResetAtGameStart>(player);
        // Each tuple is a limb name with its x and y offset from the player, e.g. head at (-10 +
        // 1.2, 2 + 0) = (-8.8, 2).
        var limbs = new[] { ("head", 1.2f, 0f), ("leftleg", -1.2f, 0.25f), ("rightleg", -1.2f, -0.25f), ("leftarm", 0.6f, 0.4f), ("rightarm", 0.6f, -0.4f) };
        foreach (var (name, x, y) in limbs)
        {
            var limb = Obj(name, new Vector3(-10 + x, 2 + y), player.transform);
            Add<Limb>(limb);
            // The limbs are kinematic, with gravity scale 1, and each gets a Joint2D.
            Body(limb, 1, true);
            Box(limb, 0.6f, 0.4f);
            Look(limb, 0.6f, 0.4f);
            Add<Joint2D>(limb);
        }
        Look(Obj("SpeedGlow", new Vector3(-10, 2), player.transform), 3, 2);

        var testarossa = Obj("testarossa", new Vector3(-60, 1));
        Look(testarossa, 4, 1.5f);
        Animated(testarossa, "drive", 2);
        Add<RestartAnimation>(testarossa);
        // Finishing the two-second drive animation moves the game to Playing.
        Add<WhenAnimationComplete>(testarossa, w => { w.Action = WhenAnimationComplete.ActionType.ChangeState; w.TargetState = Game.State.Playing; });

        var vhs = Obj("Vhs", new Vector3(0, 0, -5));
        Animated(vhs, "vhs", 0.5f);
        Add<Vhs>(vhs);

        var canvas = new GameObject("Canvas", typeof(RectTransform));
        Add<TextOverlay>(canvas, t =>
        {
            t.Margin = 0.05f;
            t.MoneyAcceleration = 3;
            // Intro lines are shown one at a time, one second each, with half-second fades in
            // quarter steps and half a second between them.
            t.IntroScreenTexts = new[] { "CHASE THE BOAT.", "LOSE EVERY LIMB TO THE BLADE.", "TAP TO START." };
            t.IntroScreenTimePerText = 1;
            t.IntroScreenTextFadeTime = 0.5f;
            t.IntroScreenTextFadeStep = 0.25f;
            t.TimeBetweenIntroScreenTexts = 0.5f;
            t.LevelCompleteTexts = new[] { "SHREDDED!", "LEVEL COMPLETE!" };
        });
        Add<AudioSource>(canvas, a => { a.clip = Clip("tick", 0.1f); a.playOnAwake = false; });
        Add<Progress>(canvas);
        Add<Image>(Ui("TimeLeftBar", canvas.transform, new Vector2(0.3f, 0.93f), new Vector2(0.7f, 0.97f)));
        // With both anchors at x 0.3 and offsetMax 20, the alarm is a 20-unit-wide strip at the
        // left end of the time bar, which spans 0.3 to 0.7.
        var alarm = Ui("TimeLeftAlarm", canvas.transform, new Vector2(0.3f, 0.93f), new Vector2(0.3f, 0.97f));
        ((RectTransform)alarm.transform).offsetMax = new Vector2(20, 0);
        Add<Image>(alarm);
        Add<AudioSource>(alarm, a => { a.clip = Clip("alarm", 0.2f); a.playOnAwake = false; });
        Add<PowerupButtons>(Ui("Powerups", canvas.transform, Vector2.zero, new Vector2(1, 1)));
        var help = Ui("ButtonHelp", canvas.transform, new Vector2(0.02f, 0.22f), new Vector2(0.4f, 0.27f));
        Label(help, "TAP A POWER-UP TO BUY IT");
        Add<ButtonHelp>(help, b => b.SecondsVisible = 3);
        var highScore = Ui("HighScore", canvas.transform, new Vector2(0.3f, 0.45f), new Vector2(0.7f, 0.5f));
        // The label starts empty, so ScreenText reports nothing until the high score is written.
        Label(highScore, "");
        Add<HighScore>(highScore);
        var pause = Ui("Pause", canvas.transform, new Vector2(0.92f, 0.02f), new Vector2(0.98f, 0.1f));
        var pauseButton = Add<PauseButton>(pause);
        Add<Button>(pause).onClick.AddListener(pauseButton.TogglePause);
        var quit = Ui("Quit", canvas.transform, new Vector2(0.4f, 0.1f), new Vector2(0.6f, 0.2f));
        Label(Ui("QuitText", quit.transform, Vector2.zero, new Vector2(1, 1)), "QUIT");
        var quitState = Add<GameStateButton>(quit, g => { g.EnabledState = Game.State.Menu; g.TargetState = Game.State.Quit; });
        Add<Button>(quit).onClick.AddListener(quitState.ChangeStateTo);
        // Continue takes the same place as Quit; each button is given its own enabled state, Menu
        // for Quit and Failure for Continue.
        var cont = Ui("Continue", canvas.transform, new Vector2(0.4f, 0.1f), new Vector2(0.6f, 0.2f));
        Label(Ui("ContinueText", cont.transform, Vector2.zero, new Vector2(1, 1)), "CONTINUE");
        var contState = Add<GameStateButton>(cont, g =>
        {
            g.EnabledState = Game.State.Failure;
            g.TargetState = Game.State.Retrying;
            g.MaximumUsesPerGame = 1;
            g.DelayUntilShown = 1;
        });
        // Continue goes through the ad before switching to Retrying, at most once per game and
        // only after one second.
        Add<Button>(cont).onClick.AddListener(contState.ShowAdAndChangeState);
        Add<Image>(Ui("scanlines", canvas.transform, Vector2.zero, new Vector2(1, 1)));

        // Entering GameStarting shows the car and restarts its drive animation; every other state
        // hides it.
        Add<OnGameState>(game, o =>
        {
            o.ToState.Add(Game.State.GameStarting);
            o.OnMatchingState.AddListener(() => { testarossa.SetActive(true); testarossa.GetComponent<RestartAnimation>().Restart("drive"); });
            o.OnNonMatchingState.AddListener(() => testarossa.SetActive(false));
        });
        Add<OnGameState>(game, o =>
        {
            o.ToState.Add(Game.State.Failure);
            // The high-score label is visible only while the game is in Failure.
            o.OnMatchingState.AddListener(() => highScore.SetActive(true));
            o.OnNonMatchingState.AddListener(() => highScore.SetActive(false));
        });
    }
}
