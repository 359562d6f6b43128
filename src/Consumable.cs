/*
 * Defines the power-ups a player can trigger: each Type maps to a TypeProperties holding name,
 * price, icon location, sound and an effect on the Player. Consume looks up the instance's type
 * and runs OnConsume, which applies the effect, raises ConsumeEvent and plays the sound.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An instance of this class represents a player action which has an effect that lasts for a moment.
/// </summary>
public class Consumable {
    public delegate void ConsumeHandler(TypeProperties c);
    public static event ConsumeHandler ConsumeEvent;

    public enum Type
    {
        SpeedBurst = 0,
        TimeExtend = 1,
        Wave       = 2
    }

    /// <summary>
    /// An instance of this class represents a category of a consumable, which has a certain effect on a player.
    /// </summary>
    public class TypeProperties
    {
        public string Name;
        string SpriteSheet;
        AudioClip Audio;
        int SpriteIdx;
        public int Price;

        System.Action<Player> ConsumeAction;
        
        public TypeProperties(string name, string spriteSheet, string audioClip, int spriteIdx, int price, System.Action<Player> consumeAction)
        {
            Name = name;
            SpriteSheet = spriteSheet;
            // Resources.Load yields null when no clip exists at that path; OnConsume then plays no
            // sound.
            Audio = Resources.Load("Audio/"+audioClip) as AudioClip;
            SpriteIdx = spriteIdx;
            Price = price;
            ConsumeAction = consumeAction;
        }

        public Sprite Icon 
        {
            get {
                // Loads every sprite of the sheet on each access and picks SpriteIdx, so the index
                // must be below the sheet's sprite count.
                return Resources.LoadAll<Sprite>("Images/"+SpriteSheet)[SpriteIdx];
            }
        }

        public void OnConsume(Player plr)
        {
            ConsumeAction(plr);
            // The event fires after the effect, so listeners observe its result.
            Consumable.ConsumeEvent(this);
            if (Audio != null)
            {
                OneShotAudio.Play(Audio, "powerupbutton");
            }
        }
    }
    
    public static readonly Dictionary<Type, TypeProperties> Types = new Dictionary<Type, TypeProperties>
    {
        {Type.SpeedBurst, new TypeProperties("CHILI",    "powerups", "chili", 0, 300, p => p.SpeedBurstUntil = Time.fixedTime + 1.5f)},
        {Type.TimeExtend, new TypeProperties("TIME",     "powerups", "time", 1,   100, p => Progress.Instance.TimeLeft = Mathf.Clamp(Progress.Instance.MaxTime, 0, Progress.Instance.MaxTime))},
        {Type.Wave,       new TypeProperties("WAVE",     "powerups", "wave", 2,   70, p => Camera.main.GetComponent<ObjectManager>().CreateObstacle( 'i' ))}
    };

    public Type MyType;

    public void Consume(Player plr)
    {
        Types[MyType].OnConsume(plr);
    }
}
