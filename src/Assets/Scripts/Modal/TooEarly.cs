/*
 * On enable, sets the header text to the name of the assigned locationName object, or only logs
 * when that object is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooEarly : MonoBehaviour
{
	public GameObject locationName;
	[SerializeField]
	private GameObject header;

	private void OnEnable()
	{
		if (locationName == null)
		{
			Debug.Log("TooEarly :headerGO == null");
			return;
		}
		header.GetComponent<Text>().text = locationName.name;
	}

	public void CloseWindow()
	{
		Tapitalist.GameLoader.Instance.CloseModal();
	}
}
