/*
 * Draws all on-screen text as sprite-letter UI images and drives the menu, level, score and
 * game-over text from game events and state. Awake maps font sprite sheets to characters and
 * subscribes to game events; handlers queue timed banner texts or spawn money labels, and Update
 * advances every label, draws or retires it, starts due banners and handles the failure screen's
 * tap. Labels are MovingObjects that walk a queue of targets and can disable themselves on
 * arrival; SpinningValueLabel eases a number toward a target, and MoneyLabel subtracts money still
 * in flight from the score shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TextOverlay : MonoBehaviour
{
    public const float EndOfLevelTextDelay = 1f;

    private Image LetterPrefab;
    /// <summary>
    /// Per font, character to sprite, filled in Awake by pairing each loaded sprite with the
    /// character at the same index of that font's string.
    /// </summary>
    private Dictionary<Font, Dictionary<char, Sprite>> FontSprites;
    private Dictionary<Font, float> TextSizeMultiplier;
    public float Margin;
    /// <summary>
    /// Width of a space before scaling: the widest glyph found across both fonts, shared by every
    /// font.
    /// </summary>
    private float SpaceWidth;

    public float MoneySpinTime = 0.015f;
    public float MoneyAcceleration = 0.1f;

    private List<Label> Labels;
    private MoneyLabel LevelMoney;
    private AudioSource Audio;
    /// <summary>
    /// Reset at the start of each Update, set by any SpinningValueLabel whose value moved that
    /// frame, then used to keep the spin sound looping.
    /// </summary>
    private bool SpinningValueLabelUpdated;

    /// <summary>
    /// Banner texts keyed by the fixed time they become due; sorted, so First() is the earliest,
    /// with texts sharing a time kept in call order.
    /// </summary>
    private SortedDictionary<float, Queue<string>> FlyingLabelQueue;
    private Label CurrentFlyingLabel;
    private Game.StateChangeHandler StateChangeHandler;
    private Game.MoneyHandler NewMoneyHandler;
    private Bonus.NewBonusHandler NewBonusHandler;
    private Consumable.ConsumeHandler ConsumeHandler;
    public string[] LevelCompleteTexts;
    private List<Label> GameOverLabels;
    private Label LevelLabel;
    /// <summary>
    /// Fixed time the failure tap prompt first showed; anchors the continue countdown and is null
    /// outside Failure.
    /// </summary>
    private float? GameOverLabelTime;
    public float InputDisableDurationOnFailure = 1f;
    private int SecondsToContinue = 5;
    private enum TapAction { NONE, CONTINUE, RESTART };

    public string[] IntroScreenTexts;
    public float IntroScreenTimePerText;
    public float IntroScreenTextFadeTime;
    public float IntroScreenTextFadeStep;
    public float TimeBetweenIntroScreenTexts;
    private Label IntroScreenLabel;
    private enum Font { Default, Compact }
    /// <summary>
    /// Length of one intro text's slot; the last TimeBetweenIntroScreenTexts of it is blank. With
    /// hold 2, fade 0.5 and gap 1, a slot lasts 4 s.
    /// </summary>
    private float TotalIntroScreenTimePerText { get { return IntroScreenTimePerText + IntroScreenTextFadeTime * 2 + TimeBetweenIntroScreenTexts; } }

    void Awake()
    {
        LetterPrefab = Resources.Load<Image>("LetterLabel");

        FontSprites = new Dictionary<Font, Dictionary<char, Sprite>>();
        (Font, string)[] fonts = new (Font, string)[] { (Font.Default, "kromifontti"), (Font.Compact, "secondary_font") };
        float maxWidth = 0f;

        TextSizeMultiplier = new Dictionary<Font, float>
        {
            {Font.Default, 0.075f },
            {Font.Compact, 0.017f }
        };

        // Character order must match the order of sprites in each sheet; pairing stops at the
        // shorter of the two, and the dictionary lookup in Draw throws on any non-space character
        // missing here, such as a lowercase letter.
        Dictionary<Font, char[]> fontChars = new Dictionary<Font, char[]>
        {
            { Font.Default, "ABCDEFGHIJKLMNOPQRSTUVWXYZ%!?@#/1234567890".ToCharArray() },
            { Font.Compact, "ABCDEFGHIJKLMNOPQRSTUVWXYZ.,!?1234567890:-".ToCharArray() }
        };

        foreach (var font in fonts)
        {
            FontSprites[font.Item1] = new Dictionary<char, Sprite>();
            var letterSprites = Resources.LoadAll<Sprite>("Images/" + font.Item2);
            for (int i = 0; i < Mathf.Min(letterSprites.Length, fontChars[font.Item1].Length); ++i)
            {
                FontSprites[font.Item1][fontChars[font.Item1][i]] = letterSprites[i];
                maxWidth = Mathf.Max(maxWidth, letterSprites[i].bounds.size.x);
            }
        }

        SpaceWidth = maxWidth;

        Labels = new List<Label>();
        FlyingLabelQueue = new SortedDictionary<float, Queue<string>>();
        CurrentFlyingLabel = null;
        Audio = GetComponent<AudioSource>();
        GameOverLabels = new List<Label>();

        // The delegates are kept in fields so OnDestroy removes the very same instances from these
        // events.
        Game.Instance.MoneyEvent += NewMoneyHandler = OnMoney;
        Game.Instance.StateChangeEvent += StateChangeHandler = OnStateChange;
        Bonus.NewBonusEvent += NewBonusHandler = QueueFlyingTextLabel;
        Consumable.ConsumeEvent += ConsumeHandler = OnConsume;
    }

    void OnDestroy()
    {
        Game.Instance.MoneyEvent -= NewMoneyHandler;
        Game.Instance.StateChangeEvent -= StateChangeHandler;
        Bonus.NewBonusEvent -= NewBonusHandler;
        Consumable.ConsumeEvent -= ConsumeHandler;
    }

    /// <summary>
    /// Only money with a position gets a label; pos becomes a canvas anchor, so it is in 0–1 screen
    /// fractions. The label flies to the score label and disables itself on arrival.
    /// </summary>
    void OnMoney(int money, Vector2? pos)
    {
        if (pos.HasValue)
        {
            MoneyLabel label = new MoneyLabel(this, money, pos.Value, MoneyLabel.Type.Independent);
            label.TargetQueue.Enqueue(new MovingObject.MoveTarget(LevelMoney));
            Labels.Add(label);
        }
    }

    void OnStateChange(Game.State prevState, Game.State newState)
    {
        if (newState == Game.State.Playing)
        {
            FlyingLabelQueue.Clear();
            QueueFlyingTextLabel(string.Format("LEVEL {0}", Game.Instance.CurrentLevel), 0f);
        }
        else if (newState == Game.State.GameStarting)
        {
            QueueFlyingTextLabel("GET READY", 0f);
        }
        else if (newState == Game.State.Success && LevelCompleteTexts.Length > 0)
        {
            QueueFlyingTextLabel(LevelCompleteTexts[UnityEngine.Random.Range(0, LevelCompleteTexts.Length)], 0f);
        }
    }

    private void CreateFlyingTextLabel(string text, Font font)
    {
        // The first target is its own start point, so it waits there 0.5 s without disabling, then
        // slides to x 0, where, lacking the horizontal bound, it ends fully off the left edge and
        // disables.
        CurrentFlyingLabel = new Label(this, text, font, new Vector2(0.5f, 0.8f), Label.BoundType.VERTICALLY_INSIDE);
        CurrentFlyingLabel.TargetQueue.Enqueue(new MovingObject.MoveTarget(new MovingObject(this, new Vector2(0.5f, 0.8f)), 0.5f, false));
        CurrentFlyingLabel.TargetQueue.Enqueue(new MovingObject.MoveTarget(new MovingObject(this, new Vector2(0f, 0.8f)), destroying: true));
        Labels.Add(CurrentFlyingLabel);
    }

    public void QueueFlyingTextLabel(string text, float delay)
    {
        // Keys are exact float times, so calls in the same frame with the same delay share one
        // queue.
        float newTime = Time.fixedTime + delay;
        if (!FlyingLabelQueue.ContainsKey(newTime))
            FlyingLabelQueue.Add(newTime, new Queue<string>());
        FlyingLabelQueue[newTime].Enqueue(text);
    }

    public void OnConsume(Consumable.TypeProperties c)
    {
        QueueFlyingTextLabel(c.Name, 0f);
    }

    private void Update()
    {
        List<Label> removables = new List<Label>();
        SpinningValueLabelUpdated = false;
        // The intro runs while in Menu until every text has had one slot; the text shown is the
        // one at index floor(age / slot).
        if (Game.Instance.StateIs(Game.State.Menu) && Game.Instance.CurrentStateAge < TotalIntroScreenTimePerText * IntroScreenTexts.Count())
        {
            if (IntroScreenLabel == null)
            {
                IntroScreenLabel = new Label(this, string.Empty, Font.Compact, new Vector2(0.05f, 0.85f), Label.BoundType.ENTIRELY_INSIDE);
                Labels.Add(IntroScreenLabel);
            }

            if (IntroScreenLabel.Text != IntroScreenTexts[(int)(Game.Instance.CurrentStateAge / TotalIntroScreenTimePerText)])
            {
                IntroScreenLabel.DestroyLabel();
                IntroScreenLabel.Text = IntroScreenTexts[(int)(Game.Instance.CurrentStateAge / TotalIntroScreenTimePerText)];
            }

            // Time into the current slot: with age 9.5 and a 4 s slot this is 1.5.
            float remTime = Game.Instance.CurrentStateAge - Mathf.Floor(Game.Instance.CurrentStateAge / TotalIntroScreenTimePerText) * TotalIntroScreenTimePerText;
            float newAlpha = 1f;

            if (TotalIntroScreenTimePerText - remTime < TimeBetweenIntroScreenTexts)
            {
                newAlpha = 0;
            }
            else
            {
                if (remTime < TimeBetweenIntroScreenTexts + IntroScreenTextFadeTime)
                {
                    newAlpha = remTime / IntroScreenTextFadeTime;
                }
                else if (TotalIntroScreenTimePerText - TimeBetweenIntroScreenTexts - remTime < IntroScreenTextFadeTime)
                {
                    // Fade-out: alpha is the time left before the gap over the fade time, so 0.25
                    // s left of a 0.5 s fade gives 0.5.
                    newAlpha = (TotalIntroScreenTimePerText - TimeBetweenIntroScreenTexts - remTime) / IntroScreenTextFadeTime;
                }

                // Quantizes alpha to steps: with step 0.25, 0.6 becomes round(2.4) × 0.25 = 0.5.
                if (IntroScreenTextFadeStep > 0f)
                {
                    newAlpha = Mathf.Round(newAlpha / IntroScreenTextFadeStep) * IntroScreenTextFadeStep;
                }
            }

            IntroScreenLabel.Opacity = newAlpha;
        }
        else if (IntroScreenLabel != null)
        {
            IntroScreenLabel.DestroyLabel();
            Labels.Remove(IntroScreenLabel);
            IntroScreenLabel = null;
        }

        // The score label exists only outside Menu and GameStarting, and starts again from the
        // current Game.Instance.Money each time it reappears.
        if (!Game.Instance.StateIs(Game.State.Menu | Game.State.GameStarting))
        {
            if (LevelMoney == null)
            {
                LevelMoney = new MoneyLabel(this, Game.Instance.Money, new Vector2(1 - Margin, 1 - Margin), MoneyLabel.Type.CurrentScore);
                Labels.Add(LevelMoney);
            }
        }
        else
        {
            if (LevelMoney != null)
            {
                LevelMoney.DestroyLabel();
                Labels.Remove(LevelMoney);
                LevelMoney = null;
            }
        }

        // Disabled labels are only collected here, since removing from Labels during the foreach
        // would throw.
        foreach (Label label in Labels)
        {
            label.Update();
            if (label.Enabled)
                label.Draw();
            else
                removables.Add(label);
        }

        // Turning loop off rather than stopping lets the current play finish once spinning stops.
        Audio.loop = SpinningValueLabelUpdated;
        if (SpinningValueLabelUpdated && !Audio.isPlaying)
            Audio.Play();

        foreach (Label label in removables)
        {
            label.DestroyLabel();
            Labels.Remove(label);
            if (label == CurrentFlyingLabel)
                CurrentFlyingLabel = null;
        }

        // Two targets means the banner is still holding; after the hold only its slide-out is
        // left, so the next banner may start while this one leaves.
        if (CurrentFlyingLabel != null && CurrentFlyingLabel.TargetQueue.Count < 2)
            CurrentFlyingLabel = null;

        if (FlyingLabelQueue.Count > 0)
        {
            if (CurrentFlyingLabel == null)
            {
                var pair = FlyingLabelQueue.First();
                if (pair.Key <= Time.fixedTime)
                {
                    // Peek before Dequeue; the time key goes once its queue is empty, so First()
                    // moves to the next due time.
                    CreateFlyingTextLabel(pair.Value.Peek(), Font.Default);
                    pair.Value.Dequeue();
                    if (pair.Value.Count == 0)
                        FlyingLabelQueue.Remove(pair.Key);
                }
            }
            else if (FlyingLabelQueue.Count > 0 && FlyingLabelQueue.First().Key <= Time.fixedTime)
            {
                // A banner is due while the current one still holds: cutting it to its slide-out
                // lets the count check above free the slot on the next frame.
                CurrentFlyingLabel.GetOutOfTheWay();
            }
        }

        if (Game.Instance.StateIs(Game.State.EndOfLevel) && Game.Instance.CurrentState == Game.State.Success && Game.Instance.CurrentStateAge >= Game.NextLevelDelay)
            Game.Instance.CurrentState = Game.State.Playing;

        if (Game.Instance.CurrentState == Game.State.Failure)
        {
            string tapText = string.Empty;
            bool watchAd = false;
            // For InputDisableDurationOnFailure the tap text stays empty, which also blocks the
            // tap check below.
            if (Game.Instance.CurrentStateAge > InputDisableDurationOnFailure)
            {
                GameOverLabelTime = GameOverLabelTime ?? Time.fixedTime;
                // Countdown: prompt first shown at 10.0, now 12.3, gives 5 + 10 − 12.3 = 2.7,
                // shown as 3; an ad continue is offered only with credits left and time remaining,
                // after which the prompt reads TAP TO RESTART.
                float time = Mathf.Clamp(SecondsToContinue + GameOverLabelTime.Value - Time.fixedTime, 0f, SecondsToContinue);
                watchAd = Game.Instance.Credits > 0 && ((GameOverLabelTime.Value - Time.fixedTime) + SecondsToContinue) > 0f;
                tapText = watchAd ? string.Format("TAP TO WATCH AD AND CONTINUE {0}", Mathf.CeilToInt(time)) : "TAP TO RESTART";
            }

            // The three lines are built once per failure, stacked downward from y 0.35 in steps of
            // 0.07; the last one is the tap prompt.
            if (GameOverLabels.Count == 0)
            {
                string[] texts = { string.Format("LEVEL {0} REACHED", Score.Current.Level), string.Format("{0} POINTS COLLECTED", Score.Current.Money), tapText };

                for (int i = 0; i < 3; ++i)
                {
                    var label = new Label(this, texts[i], Font.Compact, new Vector2(0.5f, 0.35f - i * 0.07f), Label.BoundType.ENTIRELY_INSIDE);
                    GameOverLabels.Add(label);
                    Labels.Add(label);
                }
            }

            if (tapText != GameOverLabels.Last().Text)
            {
                GameOverLabels.Last().DestroyLabel();
                GameOverLabels.Last().Text = tapText;
            }

            if (tapText.Length > 0 && Input.GetMouseButtonDown(0))
            {
                if (watchAd)
                {
                    GameObject.Find("Ads").GetComponent<Ads>().PlayAVideo();
                    Game.Instance.CurrentState = Game.State.Retrying;
                }
                else
                {
                    Game.Instance.CurrentState = Game.State.Playing;
                }
            }
        }
        else
        {
            // Outside Failure the game-over lines and countdown are cleared, so the next failure
            // starts fresh.
            GameOverLabelTime = null;
            for (int i = 0; i < GameOverLabels.Count; ++i)
            {
                GameOverLabels[i].DestroyLabel();
                Labels.Remove(GameOverLabels[i]);
            }
            GameOverLabels.Clear();
        }

        if ((Game.Instance.CurrentState & (Game.State.GameStarting | Game.State.Playing | Game.State.Failure | Game.State.Retrying)) != 0)
        {
            string labelText = string.Format("LEVEL: {0}, HI-SCORE: {1}", Game.Instance.CurrentLevel, Score.HighScore.Level);

            // The label is replaced whole when its text changes, such as on a new level or high
            // score.
            if (LevelLabel == null || LevelLabel.Text != labelText)
            {
                if (LevelLabel != null)
                {
                    LevelLabel.DestroyLabel();
                    Labels.Remove(LevelLabel);
                }

                LevelLabel = new Label(this, labelText, Font.Compact, new Vector2(0.96f, 0.04f), Label.BoundType.ENTIRELY_INSIDE);
                Labels.Add(LevelLabel);
            }
        }
        else if (LevelLabel != null)
        {
            LevelLabel.DestroyLabel();
            Labels.Remove(LevelLabel);
            LevelLabel = null;
        }

        // Letter images are added under Canvas during the frame; moving scanlines to last sibling
        // keeps it after its siblings in UI draw order.
        GameObject.Find("scanlines").transform.SetAsLastSibling();
    }

    /// <summary>
    /// Eases CurrentValue linearly to TargetValue by TargetTime: each Update covers the share of
    /// the remaining gap that elapsed time is of the remaining time. From 0 toward 10 with 1 s
    /// left, 0.25 s later it is 2.5, leaving 7.5 over 0.75 s.
    /// </summary>
    private class ValueTransform
    {
        public float CurrentTime;
        public float TargetTime;
        public float CurrentValue;
        public float TargetValue;

        public ValueTransform(float begin, float end, float time)
        {
            CurrentTime = Time.fixedTime;
            TargetTime = CurrentTime + time;
            CurrentValue = begin;
            TargetValue = end;
        }

        public ValueTransform(float value)
        {
            // No ramp: TargetTime 0 is already past, so Update holds the value until a target is
            // set.
            CurrentTime = TargetTime = 0;
            CurrentValue = TargetValue = value;
        }

        public void Update()
        {
            float now = Time.fixedTime;
            if (now >= TargetTime)
            {
                CurrentValue = TargetValue;
            }
            else
            {
                CurrentValue += (TargetValue - CurrentValue) * (now - CurrentTime) / (TargetTime - CurrentTime);
            }
            CurrentTime = now;
        }
    }

    /// <summary>
    /// A position in 0–1 screen fractions that walks a queue of targets, each another MovingObject,
    /// optionally waiting on arrival and disabling itself.
    /// </summary>
    private class MovingObject
    {
        public class MoveTarget
        {
            public MovingObject Target;
            public float WaitTime;
            public bool SelfDestructOnContact;
            public bool Reached;
            
            public MoveTarget(MovingObject target, float waitTime = 0, bool destroying = true)
            {
                Target = target;
                WaitTime = waitTime;
                SelfDestructOnContact = destroying;
                Reached = false;
            }
        }

        public Vector2 Position;
        public bool Enabled;
        public Queue<MoveTarget> TargetQueue;
        public float Speed;
        public TextOverlay Overlay;
        
        public MovingObject(TextOverlay overlay, Vector2 position)
        {
            Position = position;
            Enabled = true;
            Speed = 0f;
            Overlay = overlay;
            TargetQueue = new Queue<MoveTarget>();
        }
        
        public void GetOutOfTheWay()
        {
            // Drops every target but the last and cancels its wait, so the object heads straight
            // for its final spot.
            while (TargetQueue.Count > 1)
            {
                TargetQueue.Dequeue();
            }
            if (TargetQueue.Count == 1)
            {
                TargetQueue.Peek().WaitTime = 0;
            }
        }

        public virtual void Update()
        {
            while (TargetQueue.Count > 0 && !TargetQueue.Peek().Target.Enabled)
                TargetQueue.Dequeue();
            if (TargetQueue.Count > 0)
            {
                MoveTarget currTarget = TargetQueue.Peek();
                float moveAmt = Time.deltaTime * Speed;
                float distToNext = (currTarget.Target.Position - Position).magnitude;
                if (distToNext > moveAmt)
                {
                    Position += (currTarget.Target.Position - Position).normalized * moveAmt;
                    // Speed starts at 0 for each target and gains MoneyAcceleration / distance per
                    // second, so it accelerates harder near the target; the first frame toward a
                    // new target moves nothing.
                    Speed += Overlay.MoneyAcceleration / distToNext * Time.deltaTime;
                }
                else
                {
                    Position = currTarget.Target.Position;
                    Speed = 0f;
                    if (!currTarget.Reached)
                    {
                        currTarget.Reached = true;
                    }
                    // The wait counts down and is clamped at 0, so the target is dequeued once
                    // WaitTime seconds have been spent on it.
                    currTarget.WaitTime = Mathf.Clamp(currTarget.WaitTime - Time.deltaTime, 0f, currTarget.WaitTime);
                    if (currTarget.WaitTime == 0f)
                    {
                        TargetQueue.Dequeue();
                        if (currTarget.SelfDestructOnContact)
                            Enabled = false;
                    }
                }
            }
        }
    }

    private class Label : MovingObject
    {
        /// <summary>
        /// Used as bit flags: VERTICALLY_INSIDE is 1 and HORIZONTALLY_INSIDE is 2, so
        /// ENTIRELY_INSIDE (3) holds both and ENTIRELY_OUTSIDE (0) neither.
        /// </summary>
        public enum BoundType { ENTIRELY_OUTSIDE, VERTICALLY_INSIDE, HORIZONTALLY_INSIDE, ENTIRELY_INSIDE };
        public BoundType Bounds;
        public string Text;
        public List<Image> Letters;
        private Font MyFont;
        public float Opacity;

        public Label(TextOverlay overlay, string text, Font font, Vector2 position, BoundType bounds)
            : base(overlay, position)
        {
            Letters = new List<Image>();
            Text = text;
            Bounds = bounds;
            MyFont = font;
            Opacity = 1f;
        }

        public virtual void DestroyLabel()
        {
            foreach (Image letter in Letters)
                if (letter != null)
                    UnityEngine.Object.DestroyImmediate(letter.gameObject);
            Letters.Clear();
        }

        public void Draw()
        {
            if (Text.Length < Letters.Count)
            {
                foreach (Image img in Letters.GetRange(Text.Length, Letters.Count - Text.Length))
                    UnityEngine.Object.DestroyImmediate(img.gameObject);
                Letters.RemoveRange(Text.Length, Letters.Count - Text.Length);
            }

            float[] widths = new float[Text.Length];
            float[] heights = new float[Text.Length];
            float totalWidth = 0f;
            float maxHeight = 0f;
            // Glyph sizes scale with screen height: Default at 0.075 on a 1080 px screen
            // multiplies sprite units by 81.
            float textScale = Overlay.TextSizeMultiplier[MyFont] * Screen.height;

            for (int i = 0; i < Text.Length; ++i)
            {
                if (Letters.Count <= i)
                    Letters.Add(null);

                if (Text[i] == ' ')
                {
                    Letters[i] = null;
                    widths[i] = Overlay.SpaceWidth * textScale;
                }
                else
                {
                    if (Letters[i] == null)
                    {
                        Letters[i] = Instantiate(Overlay.LetterPrefab);
                        Letters[i].transform.SetParent(GameObject.Find("Canvas").transform);
                    }

                    // Compared by name so the sprite is assigned only when the character changes.
                    if (Letters[i].sprite == null || Letters[i].sprite.name != Overlay.FontSprites[MyFont][Text[i]].name)
                        Letters[i].sprite = Overlay.FontSprites[MyFont][Text[i]];

                    Letters[i].color = new Color(1f, 1f, 1f, Opacity);

                    widths[i] = Letters[i].sprite.bounds.size.x * textScale;
                    maxHeight = Mathf.Max(maxHeight, heights[i] = Letters[i].sprite.bounds.size.y * textScale);
                }

                totalWidth += widths[i];
            }

            // With the horizontal bound the text starts x × width left of the anchor, so x 0.96
            // and width 200 span −192 to 8 and stay on screen; without it the factor is 1 − x, so
            // at x 0 the text ends at the anchor.
            float currOffset = ((Bounds & BoundType.HORIZONTALLY_INSIDE) == 0 ? 1 - Position.x : Position.x) * -totalWidth;
            for (int i = 0; i < Text.Length; currOffset += widths[i++])
            {
                if (Letters[i] != null)
                {
                    var rect = Letters[i].rectTransform;
                    rect.anchorMin = rect.anchorMax = Position;
                    // The same rule vertically over the tallest glyph, with each shorter glyph
                    // centred within that height.
                    float yOffset = ((Bounds & BoundType.VERTICALLY_INSIDE) == 0 ? 1 - Position.y : Position.y) * -maxHeight + (maxHeight - heights[i]) / 2;
                    rect.offsetMin = new Vector2(currOffset, yOffset);
                    rect.offsetMax = new Vector2(currOffset + widths[i], yOffset + heights[i]);
                }
            }
        }
    }

    /// <summary>
    /// Text is Title plus the rounded eased value, so raising Value's target spins the digits up
    /// over time.
    /// </summary>
    private class SpinningValueLabel : Label
    {
        public ValueTransform Value;
        public string Title;

        public SpinningValueLabel(TextOverlay overlay, string title, int value, Font font, Vector2 position, Label.BoundType bounds)
            : base(overlay, title + value, font, position, bounds) { Value = new ValueTransform(value); Title = title; }

        public override void Update()
        {
            float oldValue = Value.CurrentValue;
            Value.Update();
            if (oldValue != Value.CurrentValue)
                Overlay.SpinningValueLabelUpdated = true;
            Text = Title + Mathf.RoundToInt(Value.CurrentValue);
            base.Update();
        }
    }

    /// <summary>
    /// Static registry across all overlays. A CurrentScore label shows Game money minus the targets
    /// of Independent labels in flight: 120 with one 20 label flying shows 100; when that label is
    /// destroyed it leaves the list and the score spins to 120.
    /// </summary>
    private class MoneyLabel : SpinningValueLabel
    {
        private static List<MoneyLabel> AllMoneyLabels = new List<MoneyLabel>();
        public enum Type { Independent, CurrentScore }
        private Type MyType;

        public MoneyLabel(TextOverlay overlay, int money, Vector2 position, Type type)
            : base(overlay, string.Empty, money, Font.Default, position, Label.BoundType.ENTIRELY_INSIDE)
        {
            MyType = type;
            AllMoneyLabels.Add(this);
        }

        public override void DestroyLabel()
        {
            AllMoneyLabels.Remove(this);
            base.DestroyLabel();
        }

        public override void Update()
        {
            if (MyType == Type.CurrentScore)
            {
                float sum = Game.Instance.Money;
                // Labels of a destroyed overlay never arrive, so they leave the list.
                AllMoneyLabels.RemoveAll(label => label.Overlay == null);
                foreach (var label in AllMoneyLabels)
                    if (label.MyType == Type.Independent)
                        sum -= label.Value.TargetValue;
                // Money cleared on leaving Failure no longer holds the amounts still in flight.
                sum = Mathf.Max(sum, 0);
                // The deadline is moved only when the sum changes, so the ramp is not pushed back
                // each frame.
                if (Value.TargetValue != sum)
                {
                    Value.TargetValue = sum;
                    Value.TargetTime = Time.fixedTime + Overlay.MoneySpinTime;
                }
            }
            base.Update();
        }
    }
}
