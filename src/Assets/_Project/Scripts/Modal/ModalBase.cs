/*
 * On enable, plays the blueBackground animation on a child named Blue, looking first directly
 * under the modal and then under canvasGroup. If neither exists, nothing plays.
 */
using UnityEngine;

public class ModalBase : MonoBehaviour 
{
    protected virtual void OnEnable()
    {
        if (transform.Find("Blue"))
            transform.Find("Blue").GetComponent<Animator>().Play("blueBackground");
        else
            if (transform.Find("canvasGroup/Blue"))
            transform.Find("canvasGroup/Blue").GetComponent<Animator>().Play("blueBackground");

    }
}
