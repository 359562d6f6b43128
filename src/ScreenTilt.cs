/*
 * Locks the screen to landscape autorotation and keeps the attached camera's orthographic size
 * matched to a set world width. Start picks a landscape side once per process, then hands over to
 * autorotation; Update recomputes the size each frame to follow aspect changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenTilt : MonoBehaviour
{
    private static bool OnlyOnce;

    [SerializeField]
    private float orthographicWidth;

	// Use this for initialization
	void Start ()
    {
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        if (!OnlyOnce)
        {
            OnlyOnce = true;
            // The flag is static, so only the first Start of any instance forces a side, taken
            // from the device's current tilt.
            Screen.orientation = Input.deviceOrientation == DeviceOrientation.LandscapeRight ? ScreenOrientation.LandscapeRight : ScreenOrientation.LandscapeLeft;
        }
        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    public float OrthographicWidth
    {
        get
        {
            return orthographicWidth;
        }
        set
        {
            orthographicWidth = value;
            RefreshOrthographicSize();
        }
    }

    private void RefreshOrthographicSize()
    {
        // orthographicSize is half the visible height, so visible width is 2 × size × aspect:
        // OrthographicWidth 5 at aspect 2 gives size 2.5 and 10 units across.
        GetComponent<Camera>().orthographicSize = OrthographicWidth / GetComponent<Camera>().aspect;
    }
	
	// Update is called once per frame
	void Update ()
    {
        RefreshOrthographicSize();
    }
}
