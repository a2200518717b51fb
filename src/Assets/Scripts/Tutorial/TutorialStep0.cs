/*
 * Runs a tap-driven tutorial step across three panels. Taps on this object's collider raise a
 * local balance and cycle speech bubbles. When step reaches 5, the view swaps to an upgrade panel,
 * and the upgrade button leads to a final panel where nextButton or another tap ends the step
 * through TutorialManager. The step counter is shared by the tap handler, the bubble switch and
 * every analytics event, so the order of its increments decides what each screen shows.
 */
using UnityEngine;
using UnityEngine.UI;
using Tapitalist;
using SmartLocalization;

public class TutorialStep0 : MonoBehaviour {

	[SerializeField]
	private Text playerBalanceText;
	[SerializeField]
	private Animation grayAnimation;
	[SerializeField]
	private GameObject hotdog;

	[Header("Step0")]
	[SerializeField]
	private GameObject step0;
	[SerializeField]
	private Animation thisAnimation;
	[SerializeField]
	private GameObject personage0;
	[SerializeField]
	private GameObject arrow0Step0;
	[SerializeField]
	private GameObject bubble0;
	[SerializeField]
	private GameObject bubble1;
	[SerializeField]
	private GameObject bubble2;
	[SerializeField]
	private GameObject bubble3;
	[SerializeField]
	private GameObject bubble4;
	[SerializeField]
	private Text bubble0Text;
	[SerializeField]
	private ParticleSystem cashParticleSystem;
	[SerializeField]
	private ParticleSystem lightParticleSystem;

	[Header("Step1")]
	[SerializeField]
	private GameObject step1;
	[SerializeField]
	private Text bubble1Text;
	[SerializeField]
	private Button upgradeButton;
	[SerializeField]
	private Text upgradePriceText;

	[Header("Step2")]
	[SerializeField]
	private GameObject step2;
	[SerializeField]
	private Text bubble2Text;
	[SerializeField]
	private Button nextButton;
	[SerializeField]
	private Text nextButtonText;

	/// <summary>
	/// Tutorial progress counter with its start value set in the inspector; OnMouseDown and
	/// UpgradeButtonClicked advance it, and each analytics call reports its current value.
	/// </summary>
	[SerializeField]
	private int step;

	/// <summary>
	/// Local tutorial balance that starts at zero, so the first panel reads "$ 0"; it is copied
	/// over the player's balance on each counted tap.
	/// </summary>
	private int balance;
	private int reward = 1;

	#region Mono

	void Start()
	{
		// The parent must carry a Canvas, which gets the main camera before the first panel is
		// shown.
		transform.parent.GetComponent<Canvas>().worldCamera = Camera.main;
		PlayStep0Animations();
	}

	#endregion

	#region Animations

	void PlayHotdogAnimation()
	{
		thisAnimation.Play();
		cashParticleSystem.Play();
		GameResources.Instance.PlaySound(GameResources.SoundsType.BucksAdded);
	}

	void PlayStep0Animations()
	{
		step0.SetActive(true);
		step1.SetActive(false);
		step2.SetActive(false);

		arrow0Step0.SetActive(true);

		personage0.SetActive(true);
		hotdog.SetActive(true);

		// The balance display stays hidden until the first counted tap shows it.
		playerBalanceText.transform.parent.gameObject.SetActive(false);
		playerBalanceText.text = "$ " + balance.ToString();

		GameResources.Instance.PlaySound(GameResources.SoundsType.HelloTutorial);
        GameAnalytics.Instance.SendTutorial1StepsEvent(step);
	}

	void PlayStep1Animations()
	{
		PlayHotdogAnimation();

		playerBalanceText.transform.parent.gameObject.SetActive(true);
		// Each tap adds reward (1); if step starts at 0, taps one to five raise the balance to 1
		// through 5 and the label reads "$ 1" to "$ 5".
		balance += reward;
		playerBalanceText.text = "$ " + balance.ToString();

        GameAnalytics.Instance.SendTutorial1StepsEvent(step);
        // The switch runs after the increment, so step 1 shows only bubble1 and each later case
        // swaps the previous bubble for the next; at 5 no bubble remains.
        switch (step)
		{
			case 1:
				bubble0.SetActive(false);
				bubble1.SetActive(true);
				bubble2.SetActive(false);
				bubble3.SetActive(false);
				bubble4.SetActive(false);
				break;
			case 2:
				bubble1.SetActive(false);
				bubble2.SetActive(true);
				break;
			case 3:
				bubble2.SetActive(false);
				bubble3.SetActive(true);
				break;
			case 4:
				bubble3.SetActive(false);
				bubble4.SetActive(true);
				break;
			case 5:
				bubble4.SetActive(false);
				break;
		}
		// Assigns rather than adds, so the player's balance becomes the tutorial's own running
		// total.
		Tapitalist.GameLoader.Instance.player.Balance = balance;
	}

	void PlayStep2Animations()
	{
		step0.SetActive(false);
		step1.SetActive(true);
		step2.SetActive(false);

		grayAnimation.Play();
		hotdog.SetActive(false);
		arrow0Step0.SetActive(false);

		playerBalanceText.transform.parent.gameObject.SetActive(false);
		cashParticleSystem.gameObject.SetActive(false);
		lightParticleSystem.gameObject.SetActive(false);

		// The listener is added here rather than in Start, so the upgrade button responds only
		// once step has reached 5; this method runs once because step equals 5 only once.
		upgradeButton.onClick.AddListener(UpgradeButtonClicked);
	}

	void PlayStep3Animations()
	{
		step0.SetActive(false);
		step1.SetActive(false);
		step2.SetActive(true);

		hotdog.SetActive(true);
		arrow0Step0.SetActive(true);

		nextButton.onClick.AddListener(NextButtonClicked);
		grayAnimation.Play();
	}

	#endregion

	void NextButtonClicked()
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.Click);
		TutorialManager.Instance.DidFinishTutorialStep();
	}

	void UpgradeButtonClicked()
	{
		++step;
		// Re-enables the collider that was turned off at step 5, so a tap at step 6 ends the step
		// just as nextButton does.
		GetComponent<BoxCollider2D>().enabled = true;
        GameAnalytics.Instance.SendTutorial1StepsEvent(step);
        GameResources.Instance.PlaySound(GameResources.SoundsType.SpendBucks);
		// Runs the hotdog business's own dollar-upgrade handler.
		Tapitalist.GameLoader.Instance.busRetrieverScript.GetBusinessWrapperByName(Business.Name.Hotdog).UpgradeWithDollarsButtonClicked();
		PlayStep3Animations();
	}

	#region Mouse Events

	void OnMouseDown()
	{
		// Step 6 is reached only through UpgradeButtonClicked; from then on a tap finishes the
		// step instead of counting.
		if (step == 6)
		{
			NextButtonClicked();
			return;
		}
		++step;
		PlayStep1Animations();
		if (step == 5)
		{
            // Turning off the collider stops taps while the upgrade panel is up, so step cannot go
            // past 5 until the upgrade button is pressed.
            GetComponent<BoxCollider2D>().enabled = false;
			PlayStep2Animations();
		}
	}

	#endregion
}
