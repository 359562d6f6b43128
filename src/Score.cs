/*
 * Holds a level and money pair. The high score lives in PlayerPrefs, and every read builds a new
 * Score, with unset keys reading as 0. Ordering compares level first and money only on a tie, so
 * level 3 with 10 money beats level 2 with 500. Current starts at level 1 with 0 money.
 */
using UnityEngine;

public class Score {
   public static Score HighScore {
        get {
            return new Score {
                Level = PlayerPrefs.GetInt("HighScore.Level"),
                Money = PlayerPrefs.GetInt("HighScore.Money"),
            };
        }
        set {
			PlayerPrefs.SetInt("HighScore.Level", value.Level);
			PlayerPrefs.SetInt("HighScore.Money", value.Money);
        }
    }

	public int Level;
	public int Money;

    public static bool operator <(Score s1, Score s2) {
        return (s1.Level < s2.Level) || (s1.Level == s2.Level && s1.Money < s2.Money);
    }

    public static bool operator >(Score s1, Score s2) {
        return (s1.Level > s2.Level) || (s1.Level == s2.Level && s1.Money > s2.Money);
    }

    //Points & Levels the player has made
    public static Score Current = new Score {
        Level = 1, 
        Money = 0
    };
}
