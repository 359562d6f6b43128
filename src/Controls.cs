/*
 * Tracks the primary mouse button in static current and previous flags, ignoring presses while a
 * UI element is selected, and on a fresh press moves Menu to Tutorial and Tutorial to
 * GameStarting.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Controls : MonoBehaviour {

    public static bool InputState = false;
    public static bool PrevInputState = false;

	void Update () {
		PrevInputState = InputState;
		var actuallyPressingSomeUIelement = EventSystem.current.currentSelectedGameObject != null;
        InputState = Input.GetMouseButton(0) && !actuallyPressingSomeUIelement;

        // Only the press edge counts, so holding the button advances one state, not two.
        if (InputState && !PrevInputState)
        {
            if (Game.Instance.StateIs(Game.State.Menu))
            {
                Game.Instance.CurrentState = Game.State.Tutorial;
            }
            else if (Game.Instance.StateIs(Game.State.Tutorial))
            {
                Game.Instance.CurrentState = Game.State.GameStarting;
            }
        }
	}
}
