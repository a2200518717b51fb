/*
 * Keeps one instance, surviving scene loads, that finds businesses by name in a serialized list.
 * Awake runs Initialize once; the first instance becomes Instance, and later instances destroy
 * only their own component.
 */
using System.Collections.Generic;
using Tapitalist;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BusinessRetriever : MonoBehaviour
{
    public static BusinessRetriever Instance { get; private set; }

    [SerializeField]
    List<BusinessWrapper> allBusiness;

    private bool isInitialized = false;

    public void Initialize () {
        if (isInitialized)
        {
            return;
        }
        isInitialized = true;

        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(this);
        }
	}

    private void Awake()
    {
        Initialize();
    }
    
    public BusinessWrapper GetBusinessWrapperByName(Business.Name name) {
        // Returns the first enabled wrapper whose current business has the given name. Returns
        // null if none match.
        foreach (var bus in allBusiness) {
            if (bus.isEnabled && bus.currentBusiness.name == name) {
                return bus;
            }
        }
        return null;
    }
}
