/*
 * Places two extra background pieces above and below a location's vertical slot, each 480 units
 * high, and loads their sprites from Resources. SetUp registers the static instance first, then
 * calls LoadPieces.
 */
using System.Collections.Generic;
using UnityEngine;
using Tapitalist;

/// <summary>
/// Places additional location background pieces if player play in wide screen. 
/// The pieces are constant for all locations.
/// </summary>
public class WideScreenAdderBehaviour : MonoBehaviour {
	/// <summary>
	/// Indexed as 0 and 1 below, so both lists need at least two entries; index 0 is the upper
	/// piece.
	/// </summary>
	[SerializeField]
	private List<Transform> piecesTransform;
	[SerializeField]
	private List<SpriteRenderer> piecesRenderer	;

	private const float PIECE_Y_POSITION = 96;
	private const float LOCATION_Y_HEIGHT = 480;

	public static WideScreenAdderBehaviour instance;

	public void LoadPieces(LocationsController.Locations locationIndex) {
		// Pieces keep whatever position and sprite they already had.
		if (locationIndex == LocationsController.Locations.sixthLocation) {
			return;
		}
		// Example: thirdLocation (2) gives 2 * 480 + 288 = 1248.
		piecesTransform[0].position = Vector3.up * (((int)locationIndex) * LOCATION_Y_HEIGHT + LOCATION_Y_HEIGHT * 0.6f);
		// Same example: 960 - 288 = 672.
		piecesTransform[1].position = Vector3.up * (((int)locationIndex) * LOCATION_Y_HEIGHT - LOCATION_Y_HEIGHT * 0.6f);
		// "D2" pads to two digits; for index 2 the path is "Location4/background_05".
		piecesRenderer[0].sprite = Resources.Load<Sprite>("Location" + ((int)locationIndex + 2) + "/background_" + (5).ToString ("D2"));
		piecesRenderer[1].sprite = Resources.Load<Sprite>("Location" + ((int)locationIndex) + "/background_" + (1).ToString ("D2"));
	}

	public void Initialize() {
		instance = this;
	}

	public void SetUp(LocationsController.Locations locationIndex) {
		Initialize ();
		LoadPieces(locationIndex);
	}
}
