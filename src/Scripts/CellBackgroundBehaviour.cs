/*
 * Lazily initializes a cell background, hidden at first, and toggles its visibility.
 */
using UnityEngine;

public class CellBackgroundBehaviour : MonoBehaviour
{
	private GameObject thisObject;
	private bool isInitialized;

	public void Initialize()
	{
		if (isInitialized) {
			return;
		}
		this.isInitialized = true;
		this.thisObject = this.gameObject;
		this.SetActiveness (false);
	}

	public void SetActiveness(bool isActive)
	{
		// Lets callers skip Initialize; the object gets cached first.
		if (!isInitialized) {
			Initialize ();
		}
		this.thisObject.SetActive (isActive);
	}

}
