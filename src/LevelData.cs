/*
 * Level table deserialized once with JsonUtility from the "levels" text resource and sorted by
 * Difficulty. Current, Previous and Next map game level numbers to the entry with the highest
 * Difficulty not above that number.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelData {
	[Serializable]
	public class PrefabInfo
	{
		public string Key;
		public string Prefab;
	}

	[Serializable]
	public class LevelInfo : IComparable
	{
		[Serializable]
		public class ColorScheme
		{
			public string Water;
			public string Sky;
			public string Clouds;
			public string Silhouette;
		}
		public int Difficulty;
		public float MaxTime;
		public float InitialTime;
		public float MaxSpeed;
		public float TrashPerSecond;
		public string Trash;

		public ColorScheme Colors;
		
		public string[] Patterns;
		public string[] Songs;
        
        public int CompareTo(object obj)
        {
            var levelInfo = obj as LevelInfo;
            if(levelInfo != null)
            {
                // Sorting ascending by Difficulty is what FindLevelInfo's early return depends on.
                return Difficulty - levelInfo.Difficulty;
            }

            return -1;
        }
	}

	public PrefabInfo[] Prefabs;
	public LevelInfo[] Levels;

	static LevelData instance;

	public static LevelData Instance
	{
		get {
			if (instance == null)
			{
				var json = (Resources.Load("levels") as TextAsset).text;
				instance = JsonUtility.FromJson<LevelData>(json);
                Array.Sort(instance.Levels);
			}
			return instance;
		}
	}

    /// <summary>
    /// With difficulties 1, 5 and 10, level 7 gives the 5 entry, level 12 gives 10, and level 0
    /// gives null.
    /// </summary>
    static LevelInfo FindLevelInfo(int difficulty)
    {
        LevelInfo prev = null;
        foreach (var info in Instance.Levels)
        {
            if (info.Difficulty > difficulty) {
                return prev;
            }
            prev = info;
        }
        return prev;
    }

	public static LevelInfo Current
	{
		get {
            return FindLevelInfo(Game.Instance.CurrentLevel);
		}
	}

	public static LevelInfo Previous
	{
		get {
            var prevLevel = Game.Instance.PreviousLevel;
            return prevLevel > 0 ? FindLevelInfo(prevLevel) : null;
        }
	}

	public static LevelInfo Next
	{
		get {
            // During Success the level has not been incremented yet, since Game does that on
            // entering Playing, so one is added here.
            return FindLevelInfo(Game.Instance.CurrentLevel + (Game.Instance.CurrentState == Game.State.Success ? 1 : 0));
        }
	}
}
