using UnityEngine;

/// <summary>
/// Fits the main camera to the location: the whole width of it is seen, on thin screens more of its height.
/// A location is 480 high and is seen whole on a 16:9 screen.
/// </summary>
[RequireComponent(typeof(Camera))]
public class WideCameraResizer : MonoBehaviour
{
	private const float LOCATION_WIDTH = 270f;
	private const float LOCATION_HEIGHT = 480f;

	void Awake()
	{
		Resize();
	}

	public void Resize()
	{
		float aspect = (float)Screen.width / Screen.height;
		GetComponent<Camera>().orthographicSize = Mathf.Max(LOCATION_HEIGHT / 2f, LOCATION_WIDTH / 2f / aspect);
	}
}
