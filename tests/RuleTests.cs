/*
 * Checks the game's rules as xUnit facts. Most facts load the Main scene or start a run, set
 * levels, money or state directly, then advance frames or simulated seconds. Each then asserts on
 * Game, Score, LevelData, the screen or the log. Within a fact the order of state changes matters,
 * because each assertion checks the combined effect of the transitions made before it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules that the jobs rest on, with the branches and error paths they take.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void Score_OrdersByLevelThenMoneyAndTheHighScoreOutlivesTheRun()
    {
        // Level outranks money, so level 2 with 0 beats level 1 with 900; only at equal levels
        // does money decide, and equal scores are not less than each other.
        Assert.True(new Score { Level = 2, Money = 0 } > new Score { Level = 1, Money = 900 });
        Assert.True(new Score { Level = 1, Money = 5 } < new Score { Level = 1, Money = 6 });
        Assert.False(new Score { Level = 1, Money = 5 } < new Score { Level = 1, Money = 5 });
        Assert.Equal(0, Score.HighScore.Level);

        Score.HighScore = new Score { Level = 3, Money = 40 };
        // Restoring the prefs path after Reset lets the high score saved above be read back, which
        // shows it is stored outside the run.
        var prefs = Host.PlayerPrefsPath;
        Host.Reset();
        Host.PlayerPrefsPath = prefs;
        Assert.Equal((3, 40), (Score.HighScore.Level, Score.HighScore.Money));
    }

    [Fact]
    public void LevelData_FindsTheEntryAtOrBelowTheLevelAndTheNextDuringSuccess()
    {
        Host.LoadScene("Main");
        Assert.Equal(new[] { 1, 2, 4 }, LevelData.Instance.Levels.Select(l => l.Difficulty));
        Assert.Equal("i", LevelData.Instance.Prefabs.Last().Key);
        // Level 3 falls between the entries of difficulty 2 and 4, so Current takes the entry at
        // or below it, difficulty 2.
        Game.CurrentLevel = 3;
        Assert.Equal(2, LevelData.Current.Difficulty);
        // The test expects 8 × 1.1 = 8.8 at level 3, checked to three decimal places.
        Assert.Equal(8 * 1.1f, Boat.Instance.GetComponent<Accelerator>().CurrentLevelSpeed, 3);
        Assert.Equal(2, LevelData.Next.Difficulty);
        Game.CurrentLevel = 9;
        Assert.Equal(4, LevelData.Current.Difficulty);
        Assert.Equal(1, LevelData.Previous.Difficulty);
        Game.CurrentLevel = 1;
        // Outside Success, Next at level 1 stays on difficulty 1; once the state is Success, it
        // looks one level ahead and gives 2.
        Assert.Equal(1, LevelData.Next.Difficulty);
        Game.CurrentState = Game.State.Success;
        Assert.Equal(2, LevelData.Next.Difficulty);
    }

    [Fact]
    public void GameStates_MoveLevelCreditsAndMoneyAsTheRulesSay()
    {
        Host.LoadScene("Main");
        Game.CurrentState = Game.State.Playing;
        Game.AddMoney(100);
        // Success followed by Playing moves to level 2 and keeps the 100 earned as the money
        // carried into that level.
        Game.CurrentState = Game.State.Success;
        Game.CurrentState = Game.State.Playing;
        Assert.Equal(2, Game.CurrentLevel);
        Assert.Equal(100, Game.MoneyBeforeCurrentLevel);

        Game.CurrentState = Game.State.Failure;
        // Retrying from Failure resumes level 2 in Playing with credits and money at zero, yet the
        // score keeps the 100.
        Game.CurrentState = Game.State.Retrying;
        Assert.Equal((Game.State.Playing, 2, 0, 0), (Game.CurrentState, Game.CurrentLevel, Game.Credits, Game.Money));
        Assert.Equal(100, Score.Current.Money);

        Game.AddMoney(30);
        // Going straight from Failure to Playing restarts at level 1 with the score's money
        // cleared as well.
        Game.CurrentState = Game.State.Failure;
        Game.CurrentState = Game.State.Playing;
        Assert.Equal((1, 1, 0, 0), (Game.CurrentLevel, Game.Credits, Game.Money, Score.Current.Money));

        Game.CurrentLevel = 3;
        // Returning to Menu resets the level to 1, and only Quit asks the host to quit.
        Game.CurrentState = Game.State.Menu;
        Assert.Equal(1, Game.CurrentLevel);
        Assert.False(Host.QuitRequested);
        Game.CurrentState = Game.State.Quit;
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void AddMoney_ANegativeAmountSparesTheScoreAndAnObjectReportsItsViewportPosition()
    {
        StartRun();
        Game.AddMoney(100);
        // Spending lowers Money to 100 − 30 = 70, but the score counts only gains and stays at
        // 100.
        Game.AddMoney(-30);
        Assert.Equal((70, 100), (Game.Money, Score.Current.Money));

        Vector2? at = null;
        Game.MoneyEvent += (money, pos) => at = pos;
        var cam = Camera.main;
        // The coin sits a quarter across and halfway up the screen, 10 units in front of the
        // camera, so the event reports viewport (0.25, 0.5).
        Game.AddMoney(5, Spawn("Coin", cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth / 4f, cam.pixelHeight / 2f, 10))));
        Assert.Equal(new Vector2(0.25f, 0.5f), at.Value);
    }

    [Fact]
    public void Patterns_ParenthesesShareASlotOtherCharactersLeaveGapsAndAGroupSpawnsOneChild()
    {
        LevelData.Instance.Levels[0].Patterns = new[] { "(cm)-k" };
        // With trash turned off, only the pattern spawns obstacles, so each named clone comes from
        // "(cm)-k".
        LevelData.Instance.Levels[0].TrashPerSecond = 0;
        StartRun();
        var left = new Dictionary<string, float>();
        // The loop records each obstacle's left edge when it first appears and stops after 600
        // frames or after three names are found.
        for (int i = 0; i < 600 && left.Count < 3; i++)
        {
            Host.Frame();
            foreach (var o in Host.Objects.Where(o => o.GetComponent<Obstacle>() != null && !left.ContainsKey(o.name)))
                left[o.name] = o.GetComponent<SpriteRenderer>().bounds.min.x;
        }
        Assert.Equal(new[] { "Buoy(Clone)", "Coin(Clone)", "Crate(Clone)" }, left.Keys.OrderBy(k => k));
        // c and m sit inside one pair of parentheses, so they share a slot and their left edges
        // match.
        Assert.Equal(left["Coin(Clone)"], left["Buoy(Clone)"], 3);
        // The '-' takes a slot of its own, so k lands two slots after the group, which the test
        // expects to be 2 × 16 = 32 units.
        Assert.Equal(2 * 16, left["Crate(Clone)"] - left["Coin(Clone)"], 1);

        // Over 20 draws, 'r' must produce both a Bottle and a Can and nothing else.
        var names = Enumerable.Range(0, 20).Select(_ => Camera.main.GetComponent<ObjectManager>().CreateObstacle('r').name).Distinct();
        Assert.Equal(new[] { "Bottle(Clone)", "Can(Clone)" }, names.OrderBy(n => n));
    }

    [Fact]
    public void LevelColours_ReadRRGGBBAAAndBlendToTheNextLevelLateInSuccess()
    {
        StartRun();
        var sky = GameObject.Find("Background").GetComponent<SpriteRenderer>();
        Game.CurrentState = Game.State.Success;
        // After 1.5 s of Success, the sky still shows the current level's colour unchanged.
        Run(1.5f);
        Color32 c = sky.color;
        Assert.Equal((0x80, 0xC0, 0xF0, 0xFF), (c.r, c.g, c.b, c.a));
        Run(1);
        c = sky.color;
        // One second later, red must lie strictly between the two levels' values, 0x81 to 0xEF,
        // which shows the colours are blending.
        Assert.InRange(c.r, 0x80 + 1, 0xF0 - 1);
        RunUntil(() => Game.CurrentState == Game.State.Playing, 0.6f);
        Host.Frame();
        c = sky.color;
        Assert.Equal((0xF0, 0xA0, 0x60, 0xFF), (c.r, c.g, c.b, c.a));
    }

    [Fact]
    public void FailureOverlay_IgnoresTapsAtFirstThenCountsTheOfferDown()
    {
        StartRun();
        Game.CurrentState = Game.State.Failure;
        // A tap half a second into Failure is ignored, so the state stays Failure.
        Run(0.5f);
        Tap();
        Assert.Equal(Game.State.Failure, Game.CurrentState);
        RunUntil(() => ScreenLines.Contains("TAP TO WATCH AD AND CONTINUE 5"), 0.6f);
        // The offer counts down from 5, so 2.5 s later it reads 3.
        Run(2.5f);
        Assert.Contains("TAP TO WATCH AD AND CONTINUE 3", ScreenLines);
        RunUntil(() => ScreenLines.Contains("TAP TO RESTART"), 3.1f);
        Tap();
        // Tapping the restart prompt returns to Playing with one credit, and no unavailable-video
        // message is logged.
        Assert.Equal((Game.State.Playing, 1), (Game.CurrentState, Game.Credits));
        Assert.DoesNotContain("Video Not Available", Log);
    }

    [Fact]
    public void Obstacle_PaysItsBypassOnce()
    {
        StartRun();
        // A buoy placed 3 units left of and 2 units above the swimmer pays 10 within one frame;
        // later frames must not pay again.
        Spawn("Buoy", Swimmer.transform.position + new Vector3(-3, 2));
        Host.Frame();
        Assert.Equal(10, Game.Money);
        Run(0.5f);
        Assert.Equal(10, Game.Money);
    }

    [Fact]
    public void PowerupButtons_ChargeOnlyWhenTheMoneyIsThereAtThePress()
    {
        StartRun();
        var chili = Named("PowerupButtonModel(Clone)").First();
        Game.AddMoney(300);
        Host.Frame();
        // The button last saw 300, but the press comes at 299. The click lands, yet nothing is
        // charged and no speed burst starts.
        Game.AddMoney(-1);
        Assert.True(Host.Click(chili));
        Assert.Equal(299, Game.Money);
        Assert.Equal(0, Swimmer.SpeedBurstUntil);
    }

    [Fact]
    public void GameStateButton_ContinueServesOnceAGameUntilLevelOneStartsAgain()
    {
        StartRun();
        Game.CurrentState = Game.State.Success;
        Game.CurrentState = Game.State.Playing;
        var cont = GameObject.Find("Continue");
        Game.CurrentState = Game.State.Failure;
        Run(0.9f);
        // Continue does not respond at 0.9 s into Failure, but it does at 1.1 s. Using it resumes
        // level 2 and spends no credit.
        Assert.False(Host.Click(cont));
        Run(0.2f);
        Assert.True(Host.Click(cont));
        Assert.Equal((Game.State.Playing, 2, 0), (Game.CurrentState, Game.CurrentLevel, Game.Credits));
        Run(0.1f);
        Game.CurrentState = Game.State.Failure;
        Run(2);
        // A second failure in the same game offers no continue.
        Assert.False(Host.Click(cont));
        // Playing after Failure restarts at level 1, which makes continue usable again.
        Game.CurrentState = Game.State.Playing;
        Game.CurrentState = Game.State.Failure;
        Run(1.1f);
        Assert.True(Host.Click(cont));
    }

    [Fact]
    public void OnGameState_AnEmptyListMatchesAnyState()
    {
        Host.LoadScene("Main");
        var go = new GameObject("Listener");
        var any = go.AddComponent<OnGameState>();
        // Both listeners sit on one object. The first has an empty FromState list, so it matches
        // every transition; the second matches only transitions out of Menu.
        var fromMenu = go.AddComponent<OnGameState>();
        fromMenu.FromState.Add(Game.State.Menu);
        var seen = new List<string>();
        any.OnMatchingState.AddListener(() => seen.Add("any"));
        fromMenu.OnMatchingState.AddListener(() => seen.Add("menu"));
        fromMenu.OnNonMatchingState.AddListener(() => seen.Add("other"));
        Host.Frame();
        Tap();
        Tap();
        // The recorded order shows three transitions: the first two leave Menu, and the third
        // leaves another state, so only "other" fires for the second listener.
        Assert.Equal(new[] { "any", "menu", "any", "menu", "any", "other" }, seen);
    }

    [Fact]
    public void WhenAnimationComplete_ActsOncePerCompletion()
    {
        Host.LoadScene("Main");
        var go = new GameObject("Clip");
        var anim = go.AddComponent<Animator>();
        // The half-second clip completes inside the 0.6 s window and changes the state to
        // Tutorial.
        anim.clip = new AnimationClip("clip", 0.5f);
        var when = go.AddComponent<WhenAnimationComplete>();
        when.Action = WhenAnimationComplete.ActionType.ChangeState;
        when.TargetState = Game.State.Tutorial;
        RunUntil(() => Game.CurrentState == Game.State.Tutorial, 0.6f);
        Game.CurrentState = Game.State.Menu;
        // Without a replay, the finished clip does not fire again, so Menu holds.
        Run(0.5f);
        Assert.Equal(Game.State.Menu, Game.CurrentState);
        // Replaying from time 0 counts as a new completion and switches to Tutorial once more.
        anim.Play("clip", 0, 0);
        RunUntil(() => Game.CurrentState == Game.State.Tutorial, 0.6f);
    }
}
