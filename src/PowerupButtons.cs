/*
 * Builds a row of purchase buttons under this object, one per consumable type, plus one button
 * that calls PlayV4VCAd on the Ads object. Rebuild runs from Start and destroys any old buttons
 * before creating new ones. OnStateChange shows the row only while the game state includes
 * Playing. Update enables each button only while money covers its price and dims the icons of
 * buttons it can't afford. It also toggles the help overlay when the row's overall affordability
 * flips.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class PowerupButtons : MonoBehaviour {

    Dictionary<Consumable.Type, Button> Buttons;
	Button AdButton;
	private Game.StateChangeHandler StateChangeHandler;
    Button Model;

    void Awake() {
        Model = Resources.Load<Button>("PowerupButtonModel");
		Game.Instance.StateChangeEvent += StateChangeHandler = OnStateChange;
    }

	void OnStateChange(Game.State prevState, Game.State newState) {
        if (Buttons != null) {
            foreach (var btn in Buttons) {
                btn.Value.gameObject.SetActive((newState & Game.State.Playing) != 0);
            }
        }
        if (AdButton != null) {
			AdButton.gameObject.SetActive((newState & Game.State.Playing) != 0);
        }
    }

	void OnDestroy() {
		Game.Instance.StateChangeEvent -= StateChangeHandler;
	}

    void Start()
    {
        Rebuild();
    }

    Button CreateBtn(Sprite icon) {
        var btn = Instantiate(Model);
        btn.transform.SetParent(gameObject.transform);
        btn.GetComponentInChildren<Image>().sprite = icon;
		btn.gameObject.SetActive((Game.Instance.CurrentState & Game.State.Playing) != 0);
        return btn;
    }
    /// <summary>
    /// Places slot idx by shifting the model's anchors right by anchorMax.x per slot, and makes the
    /// button square in pixels by setting its height in anchor units to width times the screen
    /// aspect. With model anchors x 0 to 0.1 and top 0.95 on 1920x1080, slot 2 spans x 0.2 to 0.3
    /// and y about 0.772 to 0.95.
    /// </summary>
    void SetPos(int idx, Button btn) {
        var p = Model.GetComponent<RectTransform>();
        float l = p.anchorMin.x + idx*p.anchorMax.x, r = p.anchorMax.x + idx*p.anchorMax.x, t = p.anchorMax.y, a = (float)Screen.width / Screen.height;
        float b = t - (r - l) * a;
        var rt = btn.GetComponent<RectTransform>();
        rt.anchorMin = new Vector2(l, b);
        rt.anchorMax = new Vector2(r, t);
        rt.offsetMin = new Vector2(0, 0);
        rt.offsetMax = new Vector2(0, 0);
    }

    public void Rebuild() {
        if (Buttons != null) {
            foreach (var btn in Buttons) {
                // Immediate destruction removes the old buttons before new ones are created in
                // this same call.
                DestroyImmediate(btn.Value.gameObject);
            }
        }
        Buttons = new Dictionary<Consumable.Type, Button>();

        if (AdButton != null) {
            DestroyImmediate(AdButton.gameObject);
        }

        foreach (var conTypeAndProps in Consumable.Types) {
            var btn = CreateBtn(conTypeAndProps.Value.Icon);
            btn.GetComponent<Button>().onClick.AddListener(() => ButtonPressed(btn, conTypeAndProps.Key));
            Buttons.Add(conTypeAndProps.Key, btn);
        }

        // Slots follow the enum's declaration order rather than dictionary order; the ad button
        // takes the next free slot.
        int idx = 0;
        foreach (Consumable.Type conType in System.Enum.GetValues(typeof(Consumable.Type)))
        {
            if (Buttons.ContainsKey(conType)) {
                SetPos(idx++, Buttons[conType]);
            }
        }

		AdButton = CreateBtn(Resources.Load<Sprite>("Images/coinsbutton"));
        SetPos(idx++, AdButton);
		AdButton.onClick.AddListener(() => {
			GameObject.Find("Ads").GetComponent<Ads>().PlayV4VCAd();
		});
    }

    /// <summary>
    /// The price is paid only when money covers it, and only after OnConsume runs; without a Player
    /// in the scene, nothing happens.
    /// </summary>
    private void ButtonPressed(Button b, Consumable.Type c) {
        var player = Object.FindObjectOfType<Player>();
        if (player) {
            var ct = Consumable.Types[c];
            var price = ct.Price;
            if (Game.Instance.Money >= price) {
                ct.OnConsume(player);
                Game.Instance.AddMoney(-price);
            }
        }
    }

    bool IsAnyEnabled() {
        foreach (var btn in Buttons) {
            if (btn.Value.enabled) {
                return true;
            }
        }
        return false;
    }

    void Update() {
        // The help overlay changes only when the any-affordable result differs before and after
        // this frame's update.
        var oldAny = IsAnyEnabled();
        foreach (var btn in Buttons) {
            btn.Value.enabled = Game.Instance.Money >= Consumable.Types[btn.Key].Price;
            var c = btn.Value.GetComponentInChildren<Image>().color;
            c.a = btn.Value.enabled ? 1 : 0.3f;
            btn.Value.GetComponentInChildren<Image>().color = c;
        }
        var newAny = IsAnyEnabled();
        if (oldAny != newAny) {
            ButtonHelp.Instance.gameObject.SetActive(newAny);
        }
    }
}
