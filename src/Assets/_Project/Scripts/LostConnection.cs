/*
 * On start, places the window at x 0, the main camera's height and z 10. Close disables the
 * TouchCamera component and asks the loader to close the modal.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;

public class LostConnection : MonoBehaviour
{   
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button backButton;

    void Start()
    {
        this.transform.position = new Vector3(0, Camera.main.transform.position.y, 10);
    }
    
    void Close()
    {
        Camera.main.GetComponent<TouchCamera>().enabled = false; 
        GameLoader.Instance.CloseModal();
    }
}
