/*
 * Builds, on first use, a lookup of per-business sprite part positions from five JSON text assets
 * under Resources, one per location. Each location file holds six business entries. Every entry
 * gives a UI position and a not-activated position, plus up to three state blocks that are added
 * in state order to a BusinessPartsPositions. Results live in one static dictionary keyed by a
 * flat business index, shared by all callers.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Tapitalist;

/// <summary>
/// Loads and holds configuration data for locations.
/// </summary>
public class LocationsDataController{

    /// <summary>
    /// Keyed by busIndex + locationIndex * BUSINESS_COUNT, so keys run 0 to 29 for 5 locations of 6
    /// businesses; null until the first load.
    /// </summary>
    private static Dictionary<int, BusinessPartsPositions> _busPartsPositions;

    public const int BUSINESS_COUNT = 6;
    private const int BUSINESS_STATES_COUNT = 3;
    public const int LOCATIONS_COUNT = 5;

    #region Public Methods

    /// <summary>
    /// Reading the property triggers the load, so callers need no separate initialization step.
    /// </summary>
    public static Dictionary<int, BusinessPartsPositions> BusinessPartsPositions {
        get {
            if (_busPartsPositions == null) {
                LoadBusinessPositions();
            }
            return _busPartsPositions;
        }
    }

    /// <summary>
    /// Runs its body only once. The dictionary is created before any file is parsed, so if a load
    /// throws partway, later calls see it non-null and return with only the entries filled so far.
    /// </summary>
    public static void LoadBusinessPositions() {
        if (_busPartsPositions == null) {
            _busPartsPositions = new Dictionary<int, BusinessPartsPositions>();
        }
        else {
            return;
        }

        for (int locationIndex = 0; locationIndex < LOCATIONS_COUNT; locationIndex++) {
            // Files are numbered from 1, so locationIndex 0 reads Config/Location_1 and 4 reads
            // Config/Location_5.
            string loadResourcesName = "Config/Location_" + (locationIndex + 1);
            string sePositionsString = Resources.Load<TextAsset>(loadResourcesName).text;

            JSONNode rootJSONNode = JSON.Parse(sePositionsString);

            for (int busIndex = 0; busIndex < BUSINESS_COUNT; busIndex++) {
                // make, save and load a default business state values
                int locIdex = locationIndex;
                // Flat index: for example, location 2, business 3 gives 3 + 2 * 6 = 15, which
                // matches the key used when storing below.
                int businessIndex = busIndex + locationIndex * BUSINESS_COUNT;
                JSONNode defBusinessStateNode = rootJSONNode["business_" + busIndex];

                Vector3 notActivatedPosition = new Vector3(defBusinessStateNode["notActivated"][0].AsFloat, defBusinessStateNode["notActivated"][1].AsFloat, defBusinessStateNode["notActivated"][2].AsFloat);
                Vector3 uiPosition = new Vector3(defBusinessStateNode["ui"][0].AsFloat, defBusinessStateNode["ui"][1].AsFloat, defBusinessStateNode["ui"][2].AsFloat);
                BusinessPartsPositions defBusinessTotalPositionSet = new BusinessPartsPositions(locIdex, businessIndex, uiPosition, notActivatedPosition);


                for (int busStateIndex = 1; busStateIndex <= BUSINESS_STATES_COUNT; busStateIndex++) {
                    JSONNode busStateNode = rootJSONNode["business_" + busIndex]["state_" + busStateIndex];

                    if (busStateNode == null) { 
                        // business doesn't have this state(for example - story business has only 2 states)
                        continue; 
                    }

                    Vector3 graphicsPosition = new Vector3(busStateNode["graphics"][0].AsFloat, busStateNode["graphics"][1].AsFloat, busStateNode["graphics"][2].AsFloat);
                    // Only x and y come from the JSON for the layered parts; each part gets a
                    // fixed z (base 0, mascot -0.1, back -0.2, main -0.3, roof -0.4, front -0.5),
                    // so their depth order does not depend on the config.
                    Vector3 backPosition = new Vector3(busStateNode["back"][0].AsFloat, busStateNode["back"][1].AsFloat, -0.2f);
                    Vector3 basePosition = new Vector3(busStateNode["base"][0].AsFloat, busStateNode["base"][1].AsFloat, 0);
                    Vector3 frontPosition = new Vector3(busStateNode["front"][0].AsFloat, busStateNode["front"][1].AsFloat, -0.5f);
                    Vector3 mainPosition = new Vector3(busStateNode["main"][0].AsFloat, busStateNode["main"][1].AsFloat, -0.3f);
                    Vector3 roofPosition = new Vector3(busStateNode["roof"][0].AsFloat, busStateNode["roof"][1].AsFloat, -0.4f);
                    Vector3 mascotPosition = new Vector3(busStateNode["mascot"][0].AsFloat, busStateNode["mascot"][1].AsFloat, -0.1f);
                    // The mascot array's third element is read as an enum value for the mascot's
                    // placement, not as a z coordinate.
                    BusinessPartsPositions.MascotPlace mascotPlace = (BusinessPartsPositions.MascotPlace) busStateNode["mascot"][2].AsInt;
                    Vector3 mascotScale = new Vector3(busStateNode["mascotScale"][0].AsFloat, busStateNode["mascotScale"][1].AsFloat, busStateNode["mascotScale"][2].AsFloat);

                    defBusinessTotalPositionSet.AddStatePositions(graphicsPosition, backPosition, basePosition, 
                                                           frontPosition, mainPosition, roofPosition, 
                                                           mascotPosition, mascotPlace, mascotScale);

                }
                _busPartsPositions[busIndex + locationIndex * BUSINESS_COUNT] = defBusinessTotalPositionSet;
            }
        }

    }
    #endregion
}
