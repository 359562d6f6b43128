/*
 * Tints this object's SpriteRenderer every frame with a level color, blending from the current
 * level's color toward the next level's. ResetColor fills both colors by matching ColorType
 * against the field names of ColorScheme through reflection, and it runs on Awake and when the
 * game enters Playing, GameStarting or Success. During Success the blend ramps up just before the
 * end-of-level duration runs out. When FlashWhenLevelComplete is set, the end of a level adds a
 * pulse toward white on success or toward black on failure.
 */
using UnityEngine;
using System.Reflection;
using System.Globalization;

public class UseLevelColor : MonoBehaviour
{
	public string ColorType;
	public bool FlashWhenLevelComplete;

	Game.StateChangeHandler StateChangeHandler;

	Color32 PrevLevelColor;
	Color32 CurrentLevelColor;
	public const float FadeTime = 1f;
	const float FlashTime = 1f;

	void Awake()
	{
		// The delegate is kept in a field so that OnDestroy unsubscribes the same instance it
		// added.
		Game.Instance.StateChangeEvent += StateChangeHandler = OnStateChange;
		ResetColor();
	}
	void OnDestroy()
	{
		Game.Instance.StateChangeEvent -= StateChangeHandler;
	}

	Color32 CurrentColor
	{
		get
		{
			var col1 = PrevLevelColor;
			var col2 = CurrentLevelColor;
			var blend = 1f;
			if (Game.Instance.CurrentState == Game.State.Success)
			{
				// The blend stays 0 until FadeTime seconds before Duration, then reaches 1 at
				// Duration. With a Duration of 3, it is 0 up to age 2, 0.5 at age 2.5 and 1 from
				// age 3.
				blend = Mathf.Clamp01(Game.Instance.CurrentStateAge + FadeTime - Game.EndOfLevel.Duration);
			}
			if (FlashWhenLevelComplete && Game.Instance.StateIs(Game.State.EndOfLevel))
			{
				var age = Game.Instance.CurrentStateAge;
				if (Game.Instance.CurrentState == Game.State.Success)
				{
					if (age < UseLevelColor.FlashTime)
					{
						col2 = Color.white;
						// This cosine pulse goes from 0 to full white at half of FlashTime and
						// back to 0 at FlashTime. After that, the fade above applies again.
						blend = 0.5f - 0.5f * Mathf.Cos(2*Mathf.PI*age / UseLevelColor.FlashTime);
					}
				}
				else if (Game.Instance.CurrentState == Game.State.Failure)
				{
					col2 = Color.black;
					if (age < Game.EndOfLevel.FailDuration / 2)
					{
						// Outside this window, blend keeps its starting value of 1, so the color
						// stays fully black.
						blend = 0.5f - 0.5f * Mathf.Cos(2*Mathf.PI*age / UseLevelColor.FlashTime);
					}
				}
			}

			// Linear interpolation per channel, with the byte cast truncating the fraction.
			return new Color32(
					(byte)(col1.r + (col2.r - col1.r) * blend),
					(byte)(col1.g + (col2.g - col1.g) * blend),
					(byte)(col1.b + (col2.b - col1.b) * blend),
					(byte)(col1.a + (col2.a - col1.a) * blend));

		}
	}

	void Update()
	{
		GetComponent<SpriteRenderer>().color = CurrentColor;
	}

	Color32 ReadLevelColor(LevelData.LevelInfo.ColorScheme scheme)
	{
		string colorStr = string.Empty;
		// If no field name matches ColorType, colorStr stays empty and the int.Parse below throws.
		foreach (FieldInfo info in typeof(LevelData.LevelInfo.ColorScheme).GetFields())
		{
			if (info.Name == ColorType)
			{
				colorStr = info.GetValue(scheme) as string;
			}
		}
		// The string is read as RRGGBBAA hex. "FF8000FF" gives r 255, g 128, b 0, a 255, even
		// though the int itself comes out negative.
		var color = int.Parse(colorStr, NumberStyles.HexNumber);
		return new Color32(
				(byte)((color >> 24) & 0xFF),
				(byte)((color >> 16) & 0xFF),
				(byte)((color >> 8) & 0xFF),
				(byte)((color >> 0) & 0xFF));
	}

	void ResetColor()
	{
		CurrentLevelColor = ReadLevelColor(LevelData.Next.Colors);
		PrevLevelColor = ReadLevelColor(LevelData.Current.Colors);
	}

	/**************************************************************
	 * Game lifecycle events
	 *************************************************************/
	
	public void OnStateChange(Game.State prevState, Game.State newState)
	{
		if (newState == Game.State.Playing || newState == Game.State.GameStarting || newState == Game.State.Success)
		{
			ResetColor();
		}
	}
}
