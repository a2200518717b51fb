using UnityEngine;

/// <summary>
/// Screens taller than 16:9 are thin: the location does not fill them and neighbour locations are seen.
/// </summary>
public class WideUIResizer : MonoBehaviour
{
	private const float USUAL_ASPECT = 16f / 9f;

	public static bool isThinScreen
	{
		get { return (float)Screen.height / Screen.width > USUAL_ASPECT + 0.01f; }
	}
}
