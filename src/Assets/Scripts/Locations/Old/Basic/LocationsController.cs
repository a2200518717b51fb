using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controlls the locations in game. Contains location's pools and controlls their loading.
/// </summary>
public class LocationsController : MonoBehaviour {
	/// <summary>
	/// Location indexes.
	/// </summary>
	public enum Locations{
		none = -5,
		firstLocation = 0, 
		secondLocation, 
		thirdLocation, 
		fourthLocation, 
		fifthLocation, 
		sixthLocation
	};

	/// <summary>
	/// Stores all businesses GameObjects in locations.
	/// </summary>
	public static Dictionary<int, GameObject> locationsDict = new Dictionary<int, GameObject>();
	/// <summary>
	/// Stores all businesses User interface objects in locations.
	/// </summary>
	public static Dictionary<int, GameObject> uiObjectsDict = new Dictionary<int, GameObject>();

	public static LocationsController instance;

	/// <summary>
	/// Sprites pools.
	/// </summary>
	[SerializeField]
	private List<Location> locationsPoolList = new List<Location>();

	private static Locations centerLocationIndex = Locations.none;

	#region Public Methods
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void Initialize() {
		instance = this;
		foreach (Location loc in locationsPoolList) {
			loc.Initialize();
		}
	}

	/// <summary>
	/// Loads the pool(destroy current one if it's active) to the given location.
	/// </summary>
	/// <param name="locationIndex">Location index.</param>
	/// <param name="poolIndex">Pool index.</param>
	/// <param name="immediately">If set to <c>true</c> instantiate pool and load it immediately(Need for start app).</param>
	public void LoadLocationPool(Locations locationIndex, int poolIndex, bool immediately = false) {
		if (locationsDict.ContainsKey((int)this.locationsPoolList[poolIndex].locationIndex)) {
			locationsDict.Remove((int)this.locationsPoolList[poolIndex].locationIndex);
		}
		if (uiObjectsDict.ContainsKey((int)this.locationsPoolList[poolIndex].locationIndex)) {
			uiObjectsDict.Remove((int)this.locationsPoolList[poolIndex].locationIndex);
		}
		this.locationsPoolList[poolIndex].LoadLocation(locationIndex, immediately);
		locationsDict.Add((int)locationIndex, this.locationsPoolList[poolIndex].gameObject);
		if (locationIndex != Locations.sixthLocation) {
			uiObjectsDict.Add((int)locationIndex, this.locationsPoolList[poolIndex].locationUI);
		}
	}

	/// <summary>
	/// Sets the index of the central location(For start app).
	/// </summary>
	/// <param name="locationIndex">Location index.</param>
	public void SetCenterLocationPool(Locations locationIndex) {
		LoadLocationPool(locationIndex, 1, true);
		centerLocationIndex = locationIndex;
	}

	/// <summary>
	/// Updates the location pool(Load new location pools if needed for smooth scrolling).
	/// </summary>
	/// <param name="locationIndex">Location index.</param>
	public void UpdateLocationPool(Locations locationIndex) {
		bool loadImmediatly = false;

		if (locationIndex != centerLocationIndex && locationIndex != centerLocationIndex - 1 && locationIndex != centerLocationIndex + 1) {
			Debug.LogWarning("Immediate load of " + locationIndex.ToString());
			loadImmediatly = true;
		}

		centerLocationIndex = locationIndex;

		///If it isn't instantied yet
		if (!locationsDict.ContainsKey((int)centerLocationIndex)) {
			LoadLocationPool(centerLocationIndex, FindFreesLocationPool(centerLocationIndex), loadImmediatly);
		}
		///If it loaded, but not load all images
		else if (!IsLocationLoaded(centerLocationIndex)) {
			LoadLocationFaster(centerLocationIndex);
		}


		if (!locationsDict.ContainsKey((int)centerLocationIndex - 1) && (int)centerLocationIndex - 1 >= 0) {
			LoadLocationPool((Locations)((int)centerLocationIndex - 1), FindFreesLocationPool(centerLocationIndex));
		}
		if (!locationsDict.ContainsKey((int)centerLocationIndex + 1) && (int)centerLocationIndex + 1 < 6) {
			LoadLocationPool((Locations)((int)centerLocationIndex + 1), FindFreesLocationPool(centerLocationIndex));
		}
	}

	/// <summary>
	/// Finds the frees location pool.
	/// </summary>
	/// <returns>The frees location pool.</returns>
	/// <param name="centerSceneIndex">Center scene index.</param>
	public int FindFreesLocationPool(Locations centerSceneIndex) {
		for (int i = 0; i < locationsPoolList.Count; i++) {
			if (locationsPoolList[i].previousLocationIndex == centerSceneIndex) {
				return i;
			}
		}
		for (int i = 0; i < locationsPoolList.Count; i++) {
			if (locationsPoolList[i].locationIndex != centerSceneIndex && locationsPoolList[i].locationIndex != centerSceneIndex -1 && locationsPoolList[i].locationIndex != centerSceneIndex + 1) {
				return i;
			}
		}
		Debug.Log (centerSceneIndex);
		return -1;
	}

	/// <summary>
	/// Sets the location UI active or not.
	/// </summary>
	/// <returns><c>true</c>, if location user interface active was set, <c>false</c> otherwise.</returns>
	/// <param name="locationIndex">Location index.</param>
	/// <param name="active">If set to <c>true</c> set as active.</param>
	public bool SetLocationUIActive(Locations locationIndex, bool active) {
		for (int i = 0; i < locationsPoolList.Count; i++) {
			if (locationsPoolList[i].locationIndex == locationIndex) {
				locationsPoolList[i].locationUI.SetActive(active);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Determines whether this location is load completed.
	/// </summary>
	/// <returns><c>true</c> if this location it isLocationLoadCompleted; otherwise, <c>false</c>.</returns>
	/// <param name="locationIndex">Location index.</param>
	public bool IsLocationLoaded(Locations locationIndex) {
		for (int i = 0; i < locationsPoolList.Count; i++) {
			if (locationsPoolList[i].locationIndex == locationIndex) {
				return locationsPoolList[i].isLocationLoadCompleted;
			}
		}
		Debug.LogWarning ("No such location!");
		return true;
	}

	private void LoadLocationFaster(Locations locationIndex) {
		for (int i = 0; i < locationsPoolList.Count; i++) {
			if (locationsPoolList[i].locationIndex == locationIndex) {
				locationsPoolList[i].LoadLocation(locationIndex, true);
			}
		}
	}

	/// <summary>
	/// Enables locations graphics raycasters.
	/// </summary>
	public void EnableLocationsGraphicsRaycasters(bool enable) {
		foreach (Location loc in locationsPoolList) {
			loc.EnableGraphicRaycaster(enable);
		}
	}
	#endregion




}
