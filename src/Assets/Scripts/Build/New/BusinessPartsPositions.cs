/*
 * Stores one business's fixed positions in a location plus a growing list of per-state part
 * layouts. The constructor fixes the UI and not-activated positions, and each AddStatePositions
 * call appends one state's record, so a state's index in statePositions is the order in which it
 * was added.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds state position for each business state(for each business) in a location
/// </summary>
public class BusinessPartsPositions {	
	/// <summary>
	/// Stored in each state record with the mascot's position and scale.
	/// </summary>
	public enum MascotPlace{main,roof,front,back}
	
	public readonly int locationIndex, businessIndex, businessState;
	public readonly Vector3 uiPosition, notActivatedPosition;
	private List<BusinessMainPartsPositions> _statePositions = new List<BusinessMainPartsPositions>();
	
	public BusinessPartsPositions(int locationIndex, int businessIndex, Vector3 uiPosition, Vector3 notActivatedPosition) {
		this.locationIndex = locationIndex;
		this.businessIndex = businessIndex;	
		this.uiPosition = uiPosition;
		this.notActivatedPosition = notActivatedPosition;
	}

	/// <summary>
	/// Returns the same list the class appends to, not a copy.
	/// </summary>
	public List<BusinessMainPartsPositions> statePositions {
		get { return _statePositions; }
	}

	public void AddStatePositions(	Vector3 graphicsPosition, Vector3 backPosition, Vector3 basePosition,
	                                Vector3 frontPosition, Vector3 mainPosition, Vector3 roofPosition,
	                                Vector3 mascotPosition, MascotPlace mascotPlace, Vector3 mascotScale) {		
		// Appends a new record; nothing is replaced or checked for duplicates.
		_statePositions.Add(new BusinessMainPartsPositions(graphicsPosition, backPosition, basePosition, 
			                                              frontPosition, mainPosition, roofPosition, 
			                                              mascotPosition, mascotPlace, mascotScale));
	}
}
