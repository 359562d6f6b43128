/*
 * Places the camera each frame according to the game state. In Menu it snaps to the "Menu Camera"
 * object, in GameStarting it pans across "testarossa", on Failure it centres on the player, and in
 * other states except Tutorial it frames the player and "Blade" together, with ScreenTilt widening
 * the view. ShakeCam starts a random jitter that fades out over ShakeTime and is added only in
 * that framing case. OutOfView and Bounds convert the screen edges into world space.
 */
using UnityEngine;

public class MainCamera : MonoBehaviour
{
	public float MinSoftBoundDistance = 4;
	public float MaxSoftBoundDistance = 30;
	public float LeftSoftBound = 0.1f;
	public float RightSoftBound = 0.9f;
	public float WaterSurfacePos = 0.3f;
	public float ShakeAmount = 2;
	public float ShakeTime = 1;

	public float IntroPanAmount = 20;

	private GameObject Background;
	private Camera Cam;
	private ScreenTilt ScreenTilter;

	private float ShakeRadius;

	// Use this for initialization
	void Start()
	{
		// Starts 15 units to the right of the player and keeps the camera's own depth.
		transform.position = new Vector3(Player.Instance.transform.position.x + 15, Player.Instance.transform.position.y, transform.position.z);
		Background = GameObject.Find("Background");
		Cam = GetComponent<Camera>();
		ScreenTilter = GetComponent<ScreenTilt>();
	}

	public void ShakeCam()
	{
		// Resets the radius to full strength; Update then shrinks it at ShakeAmount / ShakeTime
		// per second, so with 2 and 1 the shake dies out after one second.
		ShakeRadius = ShakeAmount;
	}


	// Update is called once per frame
	void Update()
	{

		Vector3 ShakeOffset = new Vector3(0, 0, 0);
		if (ShakeRadius > 0) {
			float Angle = Random.Range(0, Mathf.PI * 2);
			// A random direction times a random length up to the radius keeps the offset inside a
			// disc that shrinks each frame.
			ShakeOffset = new Vector3(Mathf.Cos(Angle), Mathf.Sin(Angle), 0) * Random.Range(0, ShakeRadius);
			ShakeRadius = Mathf.Clamp(ShakeRadius - ShakeAmount / ShakeTime * Time.deltaTime, 0, ShakeAmount);
		}


		if (Game.Instance.StateIs (Game.State.Menu)) {
			GameObject menuTarg = GameObject.Find ("Menu Camera");
			if (menuTarg != null) {
				Cam.transform.position = menuTarg.transform.position;
			}
		} else if (Game.Instance.StateIs (Game.State.GameStarting)) {
			GameObject testa = GameObject.Find ("testarossa");
			// Pans x from testa.x - IntroPanAmount/2 to testa.x + IntroPanAmount/2 over the length
			// of the clip on layer 0: with 20 and a 4 s clip, at 2 s the offset is -10 + 20*0.5 =
			// 0, and Clamp01 holds it at +10 once the clip is over.
			Cam.transform.position = new Vector3 (
				testa.transform.position.x - IntroPanAmount / 2 + IntroPanAmount * Mathf.Clamp01 (Game.Instance.CurrentStateAge / testa.GetComponent<Animator> ().GetCurrentAnimatorClipInfo (0) [0].clip.length), 
				testa.transform.position.y, 
				Cam.transform.position.z);
		} else if (Game.Instance.StateIs (Game.State.Failure)) {
			Cam.transform.position = new Vector3 (
				Player.Instance.transform.position.x, 
				Player.Instance.transform.position.y, 
				Cam.transform.position.z);
		} else if (!Game.Instance.StateIs (Game.State.Tutorial)) {
			GameObject Blade = GameObject.Find ("Blade");
			float DistanceToBlade = Mathf.Abs (Blade.transform.position.x - Player.Instance.transform.position.x);
			// The clamped distance is divided by the screen fraction between the soft bounds, then
			// halved: distance 10 with bounds 0.1 and 0.9 gives 10 / 0.8 / 2 = 6.25.
			ScreenTilter.OrthographicWidth = Mathf.Clamp (DistanceToBlade, MinSoftBoundDistance, MaxSoftBoundDistance) / (RightSoftBound - LeftSoftBound) / 2;
			// Below MaxSoftBoundDistance the camera centres on the midpoint. Beyond it the player
			// is pinned at the left soft bound when Blade is to the right, or else at the right
			// soft bound, so Blade can leave the view. The y term sets where the water surface
			// sits.
			Cam.transform.position =
				new Vector3 ((DistanceToBlade < MaxSoftBoundDistance) ?
					(Player.Instance.transform.position.x + Blade.transform.position.x) / 2
			: ((Player.Instance.transform.position.x < Blade.transform.position.x) ?
					Player.Instance.transform.position.x + (0.5f - LeftSoftBound) * ScreenTilter.OrthographicWidth * 2
				: Player.Instance.transform.position.x - (RightSoftBound + -0.5f) * ScreenTilter.OrthographicWidth * 2),
					(0.65f - WaterSurfacePos) * Cam.orthographicSize,
					Cam.transform.position.z) + ShakeOffset;
			// Background follows the camera's x, including the shake offset, and keeps its own y
			// and z.
			Background.transform.position = new Vector3 (transform.position.x, Background.transform.position.y, Background.transform.position.z);
		}
	}

	public static bool OutOfView(Bounds b)
	{
		// Both corners are taken at the camera's distance to b.max.z; the bottom-left corner's z
		// is then moved to b.min.z.
		Vector3 BottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, b.max.z - Camera.main.transform.position.z));
		BottomLeft = new Vector3(BottomLeft.x, BottomLeft.y, b.min.z);

		Vector3 TopRight = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight, b.max.z - Camera.main.transform.position.z));
		// Adding 1 in z gives the view box depth, so a bound with no thickness can still intersect
		// it.
		Bounds camBounds = new Bounds((BottomLeft + TopRight) / 2, (TopRight - BottomLeft) + new Vector3(0, 0, 1));

		return !b.Intersects(camBounds);
	}

	public Rect Bounds(float z)
	{
		Camera cam = GetComponent<Camera>();
		// The first point is the top-left pixel and the second the bottom-right, so the Rect's y
		// is the top edge and its height bl.y - ur.y is positive.
		Vector3 bl = cam.ScreenToWorldPoint(new Vector3(0, cam.pixelHeight, z));
		Vector3 ur = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth, 0, z));
		return new Rect(bl.x, bl.y, ur.x - bl.x, bl.y - ur.y);
	}
}
