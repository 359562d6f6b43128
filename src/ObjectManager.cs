/*
 * Spawns scrolling background tiles and level obstacles relative to the camera on this object.
 * Each background entry keeps its instances in a left-to-right linked list, which is moved each
 * frame, trimmed and refilled to span the visible x range at WaterZ. Obstacles come from level
 * pattern strings: each character or bracketed group is one slot, and slots are placed
 * PatternResolution apart from GameAreaEdge onward. State changes load the patterns on Playing and
 * clear them on end-of-level states; spawning runs only in Playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectManager : MonoBehaviour
{
	[Serializable]
	public class BackgroundObject
	{
		public GameObject Prefab;
		public float CameraRelativeSpeed;
		public float AbsoluteSpeed;
		public float SpriteOverlap;
	}

	Dictionary<char, GameObject> ObjectMap;
	List<string> Patterns;
	public BackgroundObject[] Backgrounds;
	LinkedList<GameObject>[] BackgroundInstances;
	const float WaterZ = 2;
	/// <summary>
	/// The spawn edge is the greater of the screen's right edge at water depth and the right edge
	/// of the boat's collider.
	/// </summary>
	float GameAreaEdge
	{
		get
		{
			Camera cam = GetComponent<Camera>();
			float boundsEdge = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth, 0, WaterZ - transform.position.z)).x, boatEdge = Boat.Instance.GetComponent<BoxCollider2D>().bounds.max.x;
			return Mathf.Max(boundsEdge, boatEdge);
		}
	}
	float PatternResolution;
	Queue<string> CurrentPattern;
	float? CurrentPatternOffset;

	public float TrashPerSecond { get { return LevelData.Current.TrashPerSecond; } }


	/// <summary>
	/// Uses the SpriteRenderer's bounds when there is one, otherwise the BoxCollider2D's.
	/// </summary>
	Bounds getBounds(GameObject obj)
	{
		SpriteRenderer Renderer = obj.GetComponent<SpriteRenderer>();
		BoxCollider2D Col = obj.GetComponent<BoxCollider2D>();
		return Renderer == null ? Col.bounds : Renderer.bounds;
	}
	void ManageBackground()
	{
		Camera cam = GetComponent<Camera>();
		float camMovement = cam.transform.position.x - LastCamPos;
		LastCamPos = cam.transform.position.x;
		float left = cam.ScreenToWorldPoint(new Vector3(0, 0, WaterZ - transform.position.z)).x, right = GameAreaEdge, currBGPosition;
		for (int bgType = 0; bgType < Backgrounds.Length; ++bgType)
		{
			var pref = Backgrounds[bgType];
			var insts = BackgroundInstances[bgType];
			// Negated so that width + overlap shortens each step and neighbouring tiles overlap by
			// SpriteOverlap.
			var overlap = -pref.SpriteOverlap;
			var movespeed = pref.AbsoluteSpeed * Time.deltaTime + pref.CameraRelativeSpeed * camMovement;
			if (movespeed != 0.0f)
			{
				foreach (var obj in insts)
				{
					obj.transform.position = obj.transform.position + new Vector3(movespeed, 0, 0);
				}
			}
			// A tile is removed only when it lies more than one further step past the edge, which
			// keeps a spare tile on each side.
			while (insts.Count > 0 && getBounds(insts.First.Value).max.x < left - (getBounds(insts.First.Value).size.x + overlap))
			{
				DestroyImmediate(insts.First.Value);
				insts.RemoveFirst();
			}
			while (insts.Count > 0 && getBounds(insts.Last.Value).min.x > right + (getBounds(insts.Last.Value).size.x + overlap))
			{
				DestroyImmediate(insts.Last.Value);
				insts.RemoveLast();
			}
			// The next tile goes one step right of the last tile's position, or at the left edge
			// when the list is empty.
			currBGPosition = insts.Count == 0 ? left : insts.Last.Value.transform.position.x + (getBounds(insts.Last.Value).size.x + overlap);
			// The Count == 0 test forces at least one tile, so First is never empty below.
			while (insts.Count == 0 || getBounds(insts.Last.Value).max.x < right)
			{
				var nb = Instantiate(pref.Prefab);
				nb.transform.position = new Vector3(currBGPosition, nb.transform.position.y, WaterZ);
				currBGPosition = currBGPosition + getBounds(nb).size.x + overlap;
				insts.AddLast(nb);
			}
			currBGPosition = insts.First.Value.transform.position.x - (getBounds(insts.First.Value).size.x + overlap);
			while (insts.Count == 0 || getBounds(insts.First.Value).min.x > left)
			{
				var nb = Instantiate(pref.Prefab);
				nb.transform.position = new Vector3(currBGPosition, nb.transform.position.y, WaterZ);
				currBGPosition = currBGPosition - (getBounds(nb).size.x + overlap);
				insts.AddFirst(nb);
			}
		}
	}

	GameObject CreateObstacle(char c, float x)
	{
		var prefab = ObjectMap[c];
		GameObject newObject = null;
		// For this tag, one random child of the prefab is spawned instead of the prefab itself.
		if (prefab.tag == "SpawnRandomChild")
		{
			int childIndex = UnityEngine.Random.Range(0, prefab.transform.childCount);
			newObject = Instantiate(prefab.transform.GetChild(childIndex).gameObject);
		}
		else
		{
			newObject = Instantiate(prefab);
		}
		var newX = x;
		foreach (var r in newObject.GetComponentsInChildren<SpriteRenderer>())
		{
			// Moves the object right until each sprite's left edge is at or past x. A sprite 4
			// wide centred on the pivot, with x = 10, gives newX = 12.
			newX = Mathf.Max(newX, x + r.bounds.size.x / 2 + (newObject.transform.position.x - r.bounds.center.x));
		}
		newObject.transform.position = new Vector3(newX, newObject.transform.position.y, newObject.transform.position.z);
		return newObject;
	}

	public GameObject CreateObstacle(char c)
	{
		return CreateObstacle(c, GameAreaEdge);
	}
	void ManageObjects()
	{
		var right = GameAreaEdge;
		if (!CurrentPatternOffset.HasValue)
		{
			CurrentPatternOffset = right;
		}
		// Catches up slot by slot as the edge moves right; each slot moves the offset on by
		// PatternResolution.
		while (CurrentPatternOffset.Value < right)
		{
			if (CurrentPattern.Count == 0 && Patterns.Count > 0)
			{
				var pattern = Patterns[UnityEngine.Random.Range(0, Patterns.Count)];
				for (int i = 0; i < pattern.Length; ++i)
				{
					var p = string.Empty;
					// A bracketed group spawns its characters at the same x, so "a(bc)d" makes the
					// slots "a", "bc" and "d"; an unclosed bracket takes the rest of the string.
					if (pattern[i] == '(')
					{
						while (++i < pattern.Length && pattern[i] != ')')
						{
							p = p + new String(pattern[i], 1);
						}
					}
					else
					{
						p = new String(pattern[i], 1);
					}
					CurrentPattern.Enqueue(p);
				}
			}
			if (CurrentPattern.Count > 0)
			{
				foreach (var c in CurrentPattern.Dequeue())
				{
					// Characters without a prefab create nothing but still take up a slot's
					// spacing.
					if (ObjectMap.ContainsKey(c))
					{
						CreateObstacle(c, CurrentPatternOffset.Value);
					}
				}
				CurrentPatternOffset = CurrentPatternOffset + PatternResolution;
			}
			else
			{
				// With nothing queued and no patterns, the offset jumps to the edge so the loop
				// ends.
				CurrentPatternOffset = right;
			}
		}
	}

	void Awake()
	{
		BackgroundInstances = new LinkedList<GameObject>[Backgrounds.Length];
		for (int i = 0; i < Backgrounds.Length; ++i)
		{
			BackgroundInstances[i] = new LinkedList<GameObject>();
		}


		ObjectMap = new Dictionary<char, GameObject>();
		foreach (var pi in LevelData.Instance.Prefabs)
		{
			// Only the key's first character is used; two keys that start with the same character
			// make Add throw.
			ObjectMap.Add(pi.Key[0], Resources.Load(pi.Prefab) as GameObject);
		}
		Patterns = new List<string>();
		CurrentPattern = new Queue<string>();

		Game.Instance.StateChangeEvent += StateChangeHandler = new Game.StateChangeHandler(OnStateChange);
		LastCamPos = GetComponent<Camera>().transform.position.x;
	}

	void OnDestroy()
	{
		Game.Instance.StateChangeEvent -= StateChangeHandler;
	}

	float LastCamPos;
	void Start()
	{
		// The slot spacing is the longer of the distance swum during one jump and during two dive
		// times.
		PatternResolution = Mathf.Max(Player.Instance.SwimSpeed * Player.Instance.JumpTime, Player.Instance.SwimSpeed * (Player.Instance.DiveTime * 2));
		ManageBackground();
	}

	Game.StateChangeHandler StateChangeHandler;
	void OnStateChange(Game.State prevState, Game.State newState)
	{
		if (newState == Game.State.Playing)
		{
			// Cleared so that the first slot is placed at the current edge.
			CurrentPatternOffset = null;
			foreach (var p in LevelData.Current.Patterns)
			{
				Patterns.Add(p);
			}
		}
		else if ((newState & Game.State.EndOfLevel) != 0)
		{
			CurrentPattern.Clear();
			Patterns.Clear();
			GameObject endPrefab = null;
			if (newState == Game.State.Success)
			{
				endPrefab = SuccessPrefab;
			}
			else if (newState == Game.State.Failure)
			{
				endPrefab = FailurePrefab;
			}
			if (endPrefab != null)
			{
				EndOfLevelObject = Instantiate(endPrefab);
			}
		}
	}
	public GameObject FailurePrefab;
	public GameObject SuccessPrefab;
	GameObject EndOfLevelObject;
	void Update()
	{
		if (Game.Instance.CurrentState == Game.State.Playing)
		{
			ManageBackground();
			ManageObjects();
			// The chance per frame is TrashPerSecond * deltaTime: 0.5 at 60 fps is about 0.0083,
			// which averages half an item a second.
			if (TrashPerSecond > 0 && LevelData.Current.Trash.Length > 0 && UnityEngine.Random.value < TrashPerSecond * Time.deltaTime)
			{
				var o = CreateObstacle(LevelData.Current.Trash[UnityEngine.Random.Range(0, LevelData.Current.Trash.Length)]);
				Debug.Log("Created trash: " + o.name);
			}
		}
		if (EndOfLevelObject != null)
		{
			// The overlay follows the camera and is destroyed once the state leaves the EndOfLevel
			// group.
			EndOfLevelObject.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, EndOfLevelObject.transform.position.z);
			if ((Game.Instance.CurrentState & Game.State.EndOfLevel) == 0)
			{
				Destroy(EndOfLevelObject);
				EndOfLevelObject = null;
			}
		}
	}

}
