/*
 * Drives the game frame by frame through the test base, pressing, tapping and clicking as a player
 * would, and checks game state, screen lines, objects found by name, playing audio and saved
 * prefs. Most tests begin with StartRun, then spawn prefabs on the swimmer to force a hit, and
 * wait with RunUntil, whose bound in seconds is a deadline at sixty frames per second. Timing
 * checks pair a Run that must end before an event with a RunUntil that must reach it soon after,
 * so a change that comes too early or too late both fail.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of jobs.md, through the example's scenes as the program plays them.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Gives the first audio source, on any object or its children, that is playing now with a clip
    /// of the given name, or null, so a test can assert that a sound is audible and not only
    /// assigned.
    /// </summary>
    static AudioSource Playing(string clip)
    {
        return Host.Objects.SelectMany(o => o.GetComponentsInChildren<AudioSource>()).FirstOrDefault(a => a.isPlaying && a.clip.name == clip);
    }

    [Fact]
    public void Start_SplashMovesOnAndMainOpensInTheMenu()
    {
        // The splash must still be up after 1.9 s (114 frames) and must switch to Main within 0.2
        // s more, so the switch falls between 1.9 and 2.1 s.
        Host.LoadScene("Splash");
        Run(1.9f);
        Assert.Equal("Splash", Host.SceneName);
        RunUntil(() => Host.SceneName == "Main", 0.2f);
        Assert.Equal(Game.State.Menu, Game.CurrentState);
        RunUntil(() => ScreenLines.Contains("CHASE THE BOAT."), 0.5f);
        RunUntil(() => !ScreenLines.Contains("CHASE THE BOAT."), 2.5f);
        RunUntil(() => ScreenLines.Contains("LOSE EVERY LIMB TO THE BLADE."), 1);
        // In the menu the main camera sits where Menu Camera is, and neither the swimmer nor the
        // boat exists yet.
        Assert.Equal(GameObject.Find("Menu Camera").transform.position, Camera.main.transform.position);
        Assert.Null(GameObject.Find("Player"));
        Assert.Null(GameObject.Find("Boat"));

        // One frame starts the reloaded splash, and the tap's two frames must then be enough to
        // reach Main without the timed wait.
        Host.LoadScene("Splash");
        Host.Frame();
        Tap();
        Assert.Equal("Main", Host.SceneName);
    }

    [Fact]
    public void StartRun_TwoTapsAndTheIntroLeadToPlaying()
    {
        // Loaded by hand rather than with StartRun, so that each tap can be checked on its own:
        // the first goes from Menu to Tutorial, the second to GameStarting.
        Host.LoadScene("Main");
        Host.Frame();
        Tap();
        Assert.Equal(Game.State.Tutorial, Game.CurrentState);
        Tap();
        Assert.Equal(Game.State.GameStarting, Game.CurrentState);
        // GET READY shows at 0.3 s; at 1.3 s the camera is within 10 units in x of testarossa and
        // the state is still GameStarting, and it must become Playing within 1.2 s more, that is
        // by about 2.5 s.
        Run(0.3f);
        Assert.Contains("GET READY", ScreenLines);
        Run(1);
        Assert.InRange(Camera.main.transform.position.x - GameObject.Find("testarossa").transform.position.x, -10, 10);
        Assert.Equal(Game.State.GameStarting, Game.CurrentState);
        RunUntil(() => Game.CurrentState == Game.State.Playing, 1.2f);
        Run(0.1f);
        // Once playing, testarossa is gone and both labels read level 1, with a high score of 0
        // from the fresh prefs file.
        Assert.Null(GameObject.Find("testarossa"));
        Assert.Contains("LEVEL 1", ScreenLines);
        Assert.Contains("LEVEL: 1, HI-SCORE: 0", ScreenLines);
        // The fill is sampled and must shrink over one second of play.
        var bar = GameObject.Find("TimeLeftBar").GetComponent<Image>();
        var fill = bar.fillAmount;
        Run(1);
        Assert.True(bar.fillAmount < fill);
    }

    [Fact]
    public void Swim_SpeedsUpRisesJumpsTwiceAndStaysInBounds()
    {
        StartRun();
        var body = Swimmer.GetComponent<Rigidbody2D>();
        // Waits for the first water contact, then 0.1 s for the splash clip and the splash clone.
        RunUntil(() => Swimmer.TouchesWater, 1);
        Run(0.1f);
        Assert.Equal("splash1", Swimmer.GetComponent<AudioSource>().clip.name);
        Assert.NotEmpty(Named("loiskahdus(Clone)"));
        // Half a second later the swimmer must be faster than 8 in x and no deeper than MaxDepth
        // with 0.1 of slack, and both the head sprite and the blade collider must be in view.
        Run(0.5f);
        Assert.True(body.velocity.x > 8);
        Assert.True(Swimmer.transform.position.y >= Swimmer.MaxDepth - 0.1f);
        Assert.False(MainCamera.OutOfView(GameObject.Find("head").GetComponent<SpriteRenderer>().bounds));
        Assert.False(MainCamera.OutOfView(GameObject.Find("Blade").GetComponent<Collider2D>().bounds));

        // The held press must raise the vertical speed above 20 within a second; the count must
        // still read 0 one frame after leaving the water, before any tap.
        Host.Press();
        RunUntil(() => body.velocity.y > 20, 1);
        Host.Release();
        RunUntil(() => !Swimmer.TouchesWater, 1);
        Host.Frame();
        Assert.Equal(0, Swimmer.IsJumping);
        // Each tap in the air adds one jump: the first must give a vertical speed above 40, the
        // second must set the spin to exactly -1000.
        Tap();
        Assert.Equal(1, Swimmer.IsJumping);
        Assert.True(body.velocity.y > 40);
        Tap();
        Assert.Equal(2, Swimmer.IsJumping);
        Assert.Equal(-1000, body.angularVelocity);

        // For up to 600 frames (10 s) of play, checked on every frame, the swimmer never gets more
        // than 0.01 ahead of the blade in x.
        var blade = GameObject.Find("Blade").transform;
        for (int i = 0; i < 600 && Game.CurrentState == Game.State.Playing; i++)
        {
            Host.Frame();
            Assert.True(Swimmer.transform.position.x <= blade.position.x + 0.01f);
        }
    }

    [Fact]
    public void LevelContent_ObstaclesSpawnAtTheRightEdgeAndLeaveWithTheView()
    {
        StartRun();
        var cam = Camera.main;
        // The first obstacle must appear within 3 s at or beyond the right screen edge, found by
        // unprojecting the right pixel column at 12 units from the camera.
        RunUntil(() => Host.Objects.Any(o => o.GetComponent<Obstacle>() != null), 3);
        var obstacle = Host.Objects.First(o => o.GetComponent<Obstacle>() != null);
        Assert.True(obstacle.transform.position.x >= cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth, 0, 12)).x);
        Assert.NotEmpty(Named("Cloud(Clone)"));
        // Unity's == gives true against null once an object is destroyed, so this waits up to 10 s
        // for the obstacle to be removed; the swimmer must then still be right of the left edge.
        RunUntil(() => obstacle == null, 10);
        Assert.True(Swimmer.transform.position.x > cam.ScreenToWorldPoint(new Vector3(0, 0, 12)).x);
    }

    [Fact]
    public void Money_AHitPaysAndTheAmountFliesIntoTheCounter()
    {
        StartRun();
        Run(0.5f);
        // The hit text is set before any frame runs, so the hit within the next 0.1 s uses it.
        var coin = Spawn("Coin", Swimmer.transform.position);
        coin.GetComponent<Obstacle>().TextOnHit = "LUCKY!";
        Run(0.1f);
        // The coin pays 25 and is destroyed; the screen first shows both 25 and 0, and within 3 s
        // the counter must lose its 0 while 25 stays.
        Assert.Equal(25, Game.Money);
        Assert.True(coin == null);
        Assert.Contains("25", ScreenLines);
        Assert.Contains("0", ScreenLines);
        RunUntil(() => ScreenLines.Contains("LUCKY!"), 0.5f);
        RunUntil(() => ScreenLines.Contains("25") && !ScreenLines.Contains("0"), 3);
    }

    [Fact]
    public void Failure_ALethalHitEndsTheRunAndTheOfferContinuesItOnce()
    {
        StartRun();
        Run(0.5f);
        // A net on the swimmer is a lethal hit: within 0.1 s the state is Failure, every swimmer
        // collider is off, its animator stays on, and the failure clone and fanfare are present
        // while the Vhs animation is under 30% through.
        Spawn("Net", Swimmer.transform.position);
        Run(0.1f);
        Assert.Equal(Game.State.Failure, Game.CurrentState);
        Assert.True(Swimmer.GetComponent<Animator>().enabled);
        Assert.All(Swimmer.GetComponentsInChildren<Collider2D>(), c => Assert.False(c.enabled));
        Assert.NotEmpty(Named("Failure(Clone)"));
        Assert.NotNull(Playing("fanfare_failure"));
        Assert.True(GameObject.Find("Vhs").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime < 0.3f);
        // Half a second later the water is nearly black (channel sum under 0.01), no TAP line is
        // shown yet, and the continue offer must appear within 0.6 s more.
        Run(0.5f);
        Color water = GameObject.Find("Water").GetComponent<SpriteRenderer>().color;
        Assert.True(water.r + water.g + water.b < 0.01f);
        Assert.DoesNotContain(ScreenLines, l => l.StartsWith("TAP"));
        RunUntil(() => ScreenLines.Contains("TAP TO WATCH AD AND CONTINUE 5"), 0.6f);
        Assert.Contains("LEVEL 1 REACHED", ScreenLines);
        Assert.Contains("0 POINTS COLLECTED", ScreenLines);

        // Accepting the offer with no video available logs that, resumes play at once and spends
        // no credit.
        Tap();
        Assert.Contains("Video Not Available", Log);
        Assert.Equal(Game.State.Playing, Game.CurrentState);
        Assert.Equal(0, Game.Credits);

        // Money added before the second lethal hit, a mine, must be cleared by the restart; this
        // time the animator is off and TAP TO RESTART must appear within 1.1 s, and the restart
        // gives level 1, money 0 and one credit.
        Game.AddMoney(40);
        Run(1);
        Spawn("Mine", Swimmer.transform.position);
        Run(0.1f);
        Assert.False(Swimmer.GetComponent<Animator>().enabled);
        RunUntil(() => ScreenLines.Contains("TAP TO RESTART"), 1.1f);
        Tap();
        Assert.Equal(Game.State.Playing, Game.CurrentState);
        Assert.Equal(1, Game.CurrentLevel);
        Assert.Equal(0, Game.Money);
        Assert.Equal(1, Game.Credits);
    }

    [Fact]
    public void LevelComplete_TheBladeTakesEveryLimbAndTheNextLevelFollows()
    {
        StartRun();
        int money = 0;
        // Each evaluation while still Playing stores the current money, and the >= 0 test always
        // holds, so money ends as the amount last seen before Success, within 15 s.
        RunUntil(() => (money = Game.CurrentState == Game.State.Playing ? Game.Money : money) >= 0 && Game.CurrentState == Game.State.Success, 15);
        // All five limbs are detached, and every limb collider is off.
        Assert.Equal(5, Host.Objects.Count(o => o.GetComponent<Limb>() != null && o.GetComponent<Limb>().IsDetached));
        Assert.NotEmpty(Named("Carnage(Clone)"));
        Assert.NotEmpty(Named("Success(Clone)"));
        Assert.NotNull(Playing("decapitation"));
        Assert.All(Swimmer.GetComponentsInChildren<Limb>(), l => Assert.False(l.GetComponent<Collider2D>().enabled));
        // After half a second the time bonus is paid: money must be at least the stored amount
        // plus time left times 100, so 3.2 s left adds at least (int)(3.2 * 100) = 320, and more
        // than 1 s must remain.
        Run(0.5f);
        Assert.True(Game.Money >= money + (int)(Progress.Instance.TimeLeft * 100));
        Assert.True(Progress.Instance.TimeLeft > 1);
        Assert.NotNull(Playing("fanfare_success"));
        Assert.NotEmpty(Named("SpeedBurstParticle(Clone)"));
        Assert.Contains(ScreenLines, l => l == "SHREDDED!" || l == "LEVEL COMPLETE!");
        // The water is nearly white (channel sum over 2.9), the opposite of the failure check.
        Color water = GameObject.Find("Water").GetComponent<SpriteRenderer>().color;
        Assert.True(water.r + water.g + water.b > 2.9f);

        // The next level must start within 2.6 s with every limb collider on again, the boat 40
        // ahead of the swimmer to two decimal places, and the chase song set.
        RunUntil(() => Game.CurrentState == Game.State.Playing, 2.6f);
        Assert.Equal(2, Game.CurrentLevel);
        Assert.All(Swimmer.GetComponentsInChildren<Limb>(), l => Assert.True(l.GetComponent<Collider2D>().enabled));
        Assert.Equal(40, Boat.Instance.transform.position.x - Swimmer.transform.position.x, 2);
        Assert.Equal("chase", Music.Instance.clip.name);
    }

    [Fact]
    public void TimeOut_TheAlarmBlinksAndFailureFollowsTheGracePeriod()
    {
        StartRun();
        // Cutting time left to 2.5 s makes the timeout come soon; the loop counts each change of
        // the alarm from off to on, and at least three must occur before TimeOut.
        Progress.Instance.TimeLeft = 2.5f;
        var alarm = GameObject.Find("TimeLeftAlarm").GetComponent<Image>();
        int blinks = 0;
        for (bool was = false; Game.CurrentState == Game.State.Playing; was = alarm.enabled)
        {
            Host.Frame();
            if (alarm.enabled && !was) blinks++;
        }
        Assert.Equal(Game.State.TimeOut, Game.CurrentState);
        Assert.True(blinks >= 3);
        // TimeOut must hold through 1.9 s and become Failure within 0.3 s more, so the grace lasts
        // between 1.9 and 2.2 s.
        Run(1.9f);
        Assert.Equal(Game.State.TimeOut, Game.CurrentState);
        RunUntil(() => Game.CurrentState == Game.State.Failure, 0.3f);
    }

    [Fact]
    public void HighScore_SuccessSavesItAndALaterRunReadsItBack()
    {
        StartRun();
        RunUntil(() => Game.CurrentState == Game.State.Success, 15);
        Assert.Equal(1, PlayerPrefs.GetInt("HighScore.Level"));
        var money = PlayerPrefs.GetInt("HighScore.Money");
        // The level 2 label must show the level 1 record just saved.
        RunUntil(() => ScreenLines.Contains("LEVEL: 2, HI-SCORE: 1"), 3.5f);

        // Simulates a second program run: the engine and score are reset, but the same prefs file
        // is kept instead of a new one.
        var prefs = Host.PlayerPrefsPath;
        Host.Reset();
        Host.PlayerPrefsPath = prefs;
        Score.Current = new Score { Level = 1, Money = 0 };
        Scenes.Register();
        StartRun();
        Run(0.1f);
        Assert.Contains("LEVEL: 1, HI-SCORE: 1", ScreenLines);
        // Forcing Failure for one frame shows the record read back from the first run's prefs.
        Game.CurrentState = Game.State.Failure;
        Host.Frame();
        Assert.Equal("NEW BEST LEVEL 1 / " + money, GameObject.Find("HighScore").GetComponent<Text>().text);
    }

    [Fact]
    public void PowerUps_AffordableButtonsBuyTheirEffectAndAPickUpIsFree()
    {
        Host.LoadScene("Main");
        Host.Frame();
        // The power-up buttons exist only once a run has begun, and then there are four.
        Assert.Empty(Named("PowerupButtonModel(Clone)"));
        BeginRun();
        var buttons = Named("PowerupButtonModel(Clone)").ToList();
        Assert.Equal(4, buttons.Count);
        // A chili pickup gives the glow without costing money; with 0 money the second button
        // refuses the click and no help is shown.
        Spawn("Chili", Swimmer.transform.position);
        Run(0.1f);
        Assert.NotNull(GameObject.Find("SpeedGlow"));
        Assert.Equal(0, Game.Money);
        Assert.False(Host.Click(buttons[1]));
        Assert.Null(GameObject.Find("ButtonHelp"));
        // With 500 the help appears after a frame; the first button costs 300 (500 to 200) and
        // extends the burst, and the second and third together cost 170 (200 to 30), filling the
        // time to its maximum and spawning a wave.
        Game.AddMoney(500);
        Host.Frame();
        Assert.NotNull(GameObject.Find("ButtonHelp"));

        var burst = Swimmer.SpeedBurstUntil;
        Assert.True(Host.Click(buttons[0]));
        Assert.Equal(200, Game.Money);
        Assert.True(Swimmer.SpeedBurstUntil > burst);
        Run(0.2f);
        Assert.Contains("CHILI", ScreenLines);
        Progress.Instance.TimeLeft = 1;
        Assert.True(Host.Click(buttons[1]));
        Assert.Equal(Progress.Instance.MaxTime, Progress.Instance.TimeLeft);
        Assert.True(Host.Click(buttons[2]));
        Assert.Equal(30, Game.Money);
        Assert.NotEmpty(Named("Wave(Clone)"));
        // After a frame, 30 is too little for the first button, so the click fails.
        Host.Frame();
        Assert.False(Host.Click(buttons[0]));
    }

    [Fact]
    public void Ads_TheCoinsButtonPaysOnlyWhenAnAdIsAvailable()
    {
        StartRun();
        // The last button is the coins button; before MakeAvailable no ad is offered and nothing
        // is paid, and afterwards a click pays the 50 set for the zone, logs the finished video
        // and leaves time scale at 1.
        var coins = Named("PowerupButtonModel(Clone)").Last();
        Assert.True(Host.Click(coins));
        Assert.Contains("V4VC Ad Not Available", Log);
        Assert.Equal(0, Game.Money);

        AdColony.MakeAvailable("YOUR_V4VC_ZONE_ID", "Coin", 50);
        Host.Click(coins);
        Assert.Equal(50, Game.Money);
        Assert.Contains("On Video Finished", Log);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Breakage_ACrateBreaksIntoContentsAndABlastAndAFishSpinsAway()
    {
        StartRun();
        Run(0.5f);
        // The Vhs animator is taken early and checked after the blast, which must have restarted
        // its animation (under 10% through).
        var vhs = GameObject.Find("Vhs").GetComponent<Animator>();
        Run(0.3f);
        // Within 0.25 s a fish hit turns off its colliders, scales it past 1.2 in x, fades it
        // below 0.8 alpha and rotates it.
        var fish = Spawn("Fish", Swimmer.transform.position);
        Run(0.25f);
        Assert.All(fish.GetComponentsInChildren<Collider2D>(), c => Assert.False(c.enabled));
        Assert.True(fish.transform.localScale.x > 1.2f);
        Assert.True(fish.GetComponent<SpriteRenderer>().color.a < 0.8f);
        Assert.NotEqual(0, fish.transform.eulerAngles.z);

        var money = Game.Money;
        // The crate half a unit above the swimmer must be gone and an explosion present within 0.2
        // s; two contents are counted as coins still present plus each 25 paid beyond a fixed 10,
        // so with one coin left and 35 paid, 1 + (35 - 10) / 25 = 2.
        Spawn("Crate", Swimmer.transform.position + new Vector3(0, 0.5f));
        RunUntil(() => Named("Explosion(Clone)").Any(), 0.2f);
        Assert.Empty(Named("Crate(Clone)"));
        Assert.Equal(2, Named("Coin(Clone)").Count() + (Game.Money - money - 10) / 25);
        Host.Frame();
        // One frame later the blast has pushed the swimmer upward faster than 1.
        Assert.True(Swimmer.GetComponent<Rigidbody2D>().velocity.y > 1);
        Assert.True(vhs.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.1f);
    }

    [Fact]
    public void Music_SongsPlayDuckAndResumeAndTheNextCrossfadesIn()
    {
        StartRun();
        // Surf must start within 2 s and a mine stops it; setting the songs to storm before
        // continuing checks that the continue resumes surf and does not pick a new song.
        RunUntil(() => Music.Instance.isPlaying, 2);
        Assert.Equal("surf", Music.Instance.clip.name);
        Spawn("Mine", Swimmer.transform.position);
        Run(0.1f);
        Assert.False(Music.Instance.isPlaying);
        RunUntil(() => ScreenLines.Contains("TAP TO WATCH AD AND CONTINUE 5"), 1.2f);
        LevelData.Current.Songs = new[] { "storm" };
        Tap();
        RunUntil(() => Music.Instance.isPlaying, 2);
        Assert.Equal("surf", Music.Instance.clip.name);

        RunUntil(() => Game.CurrentState == Game.State.Success, 15);
        Run(0.1f);
        // After success the music ducks to half volume; it is still surf at 2.4 s and must switch
        // to chase within 0.2 s more, playing.
        Assert.Equal(0.5f, Music.Instance.volume);
        Run(2.3f);
        Assert.Equal("surf", Music.Instance.clip.name);
        RunUntil(() => Music.Instance.clip.name == "chase", 0.2f);
        Assert.True(Music.Instance.isPlaying);
    }

    [Fact]
    public void Controls_PauseStopsGameTimeAndQuitEndsTheProgram()
    {
        StartRun();
        var pause = GameObject.Find("Pause");
        // While paused, fixed time stays put over a second of frames; after unpausing, a second
        // must add more than 0.9.
        Host.Click(pause);
        var time = Time.fixedTime;
        Run(1);
        Assert.Equal(time, Time.fixedTime);
        Host.Click(pause);
        Run(1);
        Assert.True(Time.fixedTime > time + 0.9f);

        // With Menu set directly, Quit must refuse a click at 2.9 s but accept one by 3.1 s, and
        // it then requests the program to quit.
        Game.CurrentState = Game.State.Menu;
        Run(2.9f);
        Assert.False(Host.Click(GameObject.Find("Quit")));
        Run(0.2f);
        Assert.True(Host.Click(GameObject.Find("Quit")));
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void Bonus_PaysAtTheSwimmerAndFliesItsTextAfterTheDelay()
    {
        StartRun();
        Run(1);
        Vector2? at = null;
        // The position passed to the money event must be the swimmer's screen point as a fraction
        // of the screen size.
        Game.MoneyEvent += (money, pos) => at = pos;
        Bonus.ApplyBonus("COMBO!", 50, 1);
        Assert.Equal(50, Game.Money);
        var screen = Camera.main.WorldToScreenPoint(Swimmer.transform.position);
        Assert.Equal(new Vector2(screen.x / Screen.width, screen.y / Screen.height), at.Value);
        // The bonus text must be absent at 0.9 s and shown by 1.1 s.
        Run(0.9f);
        Assert.DoesNotContain("COMBO!", ScreenLines);
        Run(0.2f);
        Assert.Contains("COMBO!", ScreenLines);
    }

    [Fact]
    public void Ambience_BubblesRiseToTheSurfaceTheArrowPointsAndColoursTint()
    {
        StartRun();
        RunUntil(() => Named("Bubble(Clone)").Any(), 2);
        var bubble = Named("Bubble(Clone)").First();
        var y = bubble.transform.position.y;
        // The loop keeps the height from before each frame, so once the bubble is destroyed y
        // holds its last position: every height stays below 0.5 and the last must be above -0.5.
        while (bubble != null)
        {
            Assert.True(y < 0.5f);
            y = bubble.transform.position.y;
            Host.Frame();
        }
        Assert.True(y > -0.5f);

        var arrow = GameObject.Find("Arrow").transform;
        // The arrow's z angle must equal the unsigned angle from up to the swimmer within 1
        // degree; after moving the arrow to the swimmer plus (-3, 1), its up vector must point at
        // the swimmer within 0.05 one frame later.
        Assert.Equal(Vector3.Angle(new Vector3(0, 1, 0), Swimmer.transform.position - arrow.position), arrow.eulerAngles.z, 1);
        arrow.position = Swimmer.transform.position + new Vector3(-3, 1);
        Host.Frame();
        Assert.True((arrow.rotation * new Vector3(0, 1, 0) - (Swimmer.transform.position - arrow.position).normalized).magnitude < 0.05f);
        // Comparing as Color32 checks the sky in 8-bit channels, which avoids float rounding.
        Color32 sky = GameObject.Find("Background").GetComponent<SpriteRenderer>().color;
        Assert.Equal((0x80, 0xC0, 0xF0, 0xFF), (sky.r, sky.g, sky.b, sky.a));
    }
}
