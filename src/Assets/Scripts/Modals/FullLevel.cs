/*
 * Congratulation modal for the location in GameLoader.Instance.currentLocationFocus. OnEnable
 * builds the bubble from two localized strings joined by a space, with the localized city name
 * filling {0}, then loads that location's congrats sprite and plays the greeting sound. The next
 * button only closes the modal; the share button starts a Facebook feed share for the same
 * location and then closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FullLevel : ModalBase
{
    [SerializeField]
    Image lastBusinessImage;
    [SerializeField]
    Button nextButton;
    [SerializeField]
    Button shareButton;
    [SerializeField]
    Text bubbleText;

    void Awake()
    {
        shareButton.onClick.AddListener(Share);
        nextButton.onClick.AddListener(Close);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        bubbleText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("fullLevel_Text_1")
            + " " + SmartLocalization.LanguageManager.Instance.GetTextValue("fullLevel_Text_2"),
            SmartLocalization.LanguageManager.Instance.GetTextValue("city" +
                Tapitalist.GameLoader.Instance.gameLevels[Tapitalist.GameLoader.Instance.currentLocationFocus].name));
        // Resource folders are numbered from 1 while currentLocationFocus counts from 0, so a
        // focus of 0 loads Location1/congrats.
        lastBusinessImage.sprite = Resources.Load<Sprite>("Location" +
            (Tapitalist.GameLoader.Instance.currentLocationFocus + 1) + "/congrats");
        GameResources.Instance.PlaySound(GameResources.SoundsType.Greeting);
    }

    void Share()
    {
        string message = string.Format("Hooray! I am running all the businesses in {0} in Tapitalist game!",
            Tapitalist.GameLoader.Instance.gameLevels[Tapitalist.GameLoader.Instance.currentLocationFocus].name);
        // Indexed by currentLocationFocus: focus 0 takes the first entry, and the four entries
        // cover focus 0 to 3.
        string[] pictures = {
            "https://images.example/share/location1.jpg",
            "https://images.example/share/location2.jpg",
            "https://images.example/share/location3.jpg",
            "https://images.example/share/location4.jpg"
        };
        // The final argument is a null callback, so the share result is not observed here, and
        // Close runs right after the share starts.
        Facebook.Unity.FB.FeedShare(string.Empty, new Uri("http://app.example/download"), "Tapitalist", message, message, new Uri(pictures[Tapitalist.GameLoader.Instance.currentLocationFocus]), string.Empty, null);
        Close();
    }

    void ShareCallback(Facebook.Unity.IShareResult result)
    {
        if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
        {
            Debug.Log("ShareLink Error: " + result.Error);
        }
        else if (!String.IsNullOrEmpty(result.PostId))
        {
            // Print post identifier of the shared content
            Debug.Log(result.PostId);
        }
        else
        {
            // Share succeeded without postID
            Debug.Log("ShareLink success!");
        }
    }

    void Close()
    {
        GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);
        // Disables the main camera's TouchCamera component before closing, the same as the
        // business modal's close button does.
        Camera.main.GetComponent<TouchCamera>().enabled = false;
        Tapitalist.GameLoader.Instance.CloseModal();
    }
}
