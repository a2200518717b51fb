// тип загруженной сцены (CurrentScene.sceneType)
public enum SceneType
{
    Main,
    HomeLocation,
    Event_1
}
