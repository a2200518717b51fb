/*
 * Shows a friend's home by raising HideMainLocation(true) and spawning an object for each position
 * of each item in the friend's stuff. HideFriendLocation tears it down and raises
 * HideMainLocation(false). The id of the shown friend is kept, so a repeat request for the same
 * friend does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendsController : MonoBehaviour
{
	public event HomeManager.BoolAction HideMainLocation;
	private List<GameObject> friendsObjects = new List<GameObject>();
	private string currentFriend = string.Empty;

	public void ShowFriendHomeLocation(Friend friend)
	{
		if (currentFriend == friend.Id) {
			return;
		}
		currentFriend = friend.Id;
		ClearMainLocation (true);

		GameObject newObject;
		Vector2 worldPos = Vector2.zero;
		foreach (var item in friend.Stuff) {
			for (int i = 0; i < item.position.Count; ++i) {
				worldPos = (Vector2)GridController.GetWorldPosition (item.position [i]);
				// Structure ids from 701 up to 899 are loaded by id as tile prefabs from
				// Resources. Every other id goes through the build script's ChooseFab as a
				// building.
				if (item.structureId >= 701 && item.structureId < 900) {
					newObject = Instantiate (Resources.Load<GameObject> ("Creators/Tiles/" + item.structureId), (Vector3)worldPos, Quaternion.identity);
					newObject.GetComponent<TileBehaviour> ().SetPosition (item.position[i].I, item.position[i].J);
					newObject.GetComponent<TileBehaviour> ().ChangeDrawOrder ();
				} else {
					newObject = Instantiate (HomeManager.Instance.buildScript.ChooseFab (item.structureId), (Vector3)worldPos, Quaternion.identity);
					newObject.GetComponent<BuildingBehaviour> ().SetWorldAndGridPosition (worldPos, item.position[i]);
					newObject.GetComponent<BuildingBehaviour> ().ChangeDrawOrder ();
				}
                // Tracked so that HideFriendLocation can destroy it.
                friendsObjects.Add(newObject);
			}
		}
	}

	private void ClearMainLocation(bool isHiding)
	{
		if (HideMainLocation != null) {
			HideMainLocation (isHiding);
		}
	}

	public void HideFriendLocation()
	{
		for (int i = friendsObjects.Count - 1; i >= 0; --i) {
			Destroy (friendsObjects[i]);
		}
		friendsObjects.Clear ();
		// Reset so that the same friend can be shown again.
		currentFriend = string.Empty;
		ClearMainLocation (false);
	}

	public bool IfSameFriend(Friend friend)
	{
		if (currentFriend == friend.Id) {
			return true;
		}
		return false;
	}
}
