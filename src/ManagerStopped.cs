/*
 * Modal with a business name label. On enable it reads the BusinessWrapper from go, and both
 * public actions clear go and close the modal.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

public class ManagerStopped : MonoBehaviour {

    [SerializeField]
    Text businessNameText;
    public GameObject go;
    BusinessWrapper bw;
    int location;

    void OnEnable()
    {
        this.bw = go.GetComponent<BusinessWrapper>();
    }

    public void CloseWindow()
    {
        this.go = null;
        GameLoader.Instance.CloseModal();
    }

    public void LoadLocation()
    {
        CloseWindow();
    }

}
