/*
 * Holds one static SceneType value shared process-wide, with no instance state.
 */
using UnityEngine;

public class CurrentScene {

    public static SceneType sceneType;

}
