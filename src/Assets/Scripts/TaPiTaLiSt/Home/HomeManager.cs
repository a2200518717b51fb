/*
 * Singleton that ties the home location together. It holds the build, tile and friends controllers
 * and creates tiles, then buildings, one frame after start. It pauses location input while the
 * bank screen is pushed, and hides or shows the player's own objects when the friends controller
 * asks. LoadBank saves the camera position and turns the UI raycaster off, and LoadHomeLocation
 * restores both, so the two calls work as a pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tapitalist;

public class HomeManager : MonoBehaviour {
    private static HomeManager _instance;

    public delegate void BoolAction(bool value);

    public static event EventHandler LoadBankScreen;        //с локации открыт банк

    public static event EventHandler LoadHomeScreen;        //из банка вернулись на локацию

    public BuildController buildScript;         //размещение зданий и декора

    public TileController grassScript;          //размещение тайлов и кустов

    public FriendsController friendsScript;     //показ локации друга

    public HomeCameraBehaviour cameraScript { get; private set; }

    public bool PauseInput { get; private set; }    //ввод на локации приостановлен (открыт банк)

    private List<GameObject> hiddenObjects = new List<GameObject>();    //свои объекты, спрятанные на время показа локации друга

    private Vector3 cameraPosition;             //положение камеры до перехода в банк

    //singleton instance
    public static HomeManager Instance {
        get {
            return _instance;
        }
    }

    void Awake () {
        if (_instance != null && _instance != this) {
            Destroy(gameObject);
        } else {
            _instance = this;
        }
        cameraScript = Camera.main.GetComponent<HomeCameraBehaviour>();
        friendsScript.HideMainLocation += HideMainLocation;
    }

    IEnumerator Start () {
        yield return null;      //ждём, пока контроллеры загрузят свои данные
        grassScript.CreateAllTiles();
        buildScript.CreateAllBuildings();
    }

    public void LoadBank () {
        // Set first so HomeCameraBehaviour stops handling touches before the bank screen opens.
        PauseInput = true;
        cameraPosition = cameraScript.transform.position;
        UIHomeLocation.Instance.SetActiveRaycaster(false);
        if (LoadBankScreen != null)
            LoadBankScreen(this, EventArgs.Empty);
        GameLoader.Instance.PushScreen((int)ScreenName.Bank);
    }

    public void LoadHomeLocation () {
        GameLoader.Instance.PopScreen();
        // Puts the camera back where LoadBank recorded it.
        cameraScript.transform.position = cameraPosition;
        UIHomeLocation.Instance.SetActiveRaycaster(true);
        PauseInput = false;
        if (LoadHomeScreen != null)
            LoadHomeScreen(this, EventArgs.Empty);
    }

    void HideMainLocation (bool isHidden) {
        if (isHidden) {
            // FindObjectsOfType returns only active objects, so only what is visible now is
            // recorded and later re-enabled.
            foreach (BaseHomeObject homeObject in FindObjectsOfType<BaseHomeObject>()) {
                hiddenObjects.Add(homeObject.gameObject);
                homeObject.gameObject.SetActive(false);
            }
        } else {
            for (int i = 0; i < hiddenObjects.Count; i++)
                hiddenObjects[i].SetActive(true);
            // Cleared so the next hide starts from an empty list.
            hiddenObjects.Clear();
        }
    }
}
