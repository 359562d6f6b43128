/*
 * Credits bonus money at the player's screen position through Game, then raises NewBonusEvent with
 * the label text and delay.
 */
using UnityEngine;

public class Bonus : MonoBehaviour {
    public delegate void NewBonusHandler(string bonusText, float delay);
    public static event NewBonusHandler NewBonusEvent;

    public static void ApplyBonus(string bonus, int money, float labelDelay)
    {
        Game.Instance.AddMoney(money, Player.Instance.gameObject);
        NewBonusEvent(bonus, labelDelay);
    }
}
