/*
 * Shows the daily-login reward modal and adds gold when it closes. Start fills the prize table
 * through Init, reads the login streak from GameLoader, sets the bubble text, moves the
 * current-day highlight into that day's slot and labels each slot. Init has to run first because
 * the slot labels read prize. Both buttons call Close, which adds the reward for the streak day
 * and closes the modal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SmartLocalization;

public class PrizeEveryDay : MonoBehaviour
{
	[System.Serializable]
	public class DailyRewardDayView
	{
		public Text goldValueLabel;
		public Text dayNumberLabel;
		public GameObject completeEffect;
	}

	[SerializeField] private Button closeButton;
	[SerializeField] private Button getButton;
	[SerializeField] private Text bubbleText;
	[SerializeField] private RectTransform currentDayEffect;
	[SerializeField] private DailyRewardDayView[] DailyRewardDaysViews;

	private int daysInSequence;
	private Dictionary<int, int> prize = new Dictionary<int, int>();

	void Start()
	{
		closeButton.onClick.AddListener(Close);
		getButton.onClick.AddListener(Close);
		Init();
		daysInSequence = Tapitalist.GameLoader.Instance.daysInSequence;

		if (daysInSequence == 1)
		{
			bubbleText.text = LanguageManager.Instance.GetTextValue("prizeEveryday_Text_1");
		}
		else
		{
			bubbleText.text = string.Format(LanguageManager.Instance.GetTextValue("prizeEveryday_Text_2"), daysInSequence);
		}

		// The streak is capped at seven, so a streak of 3 highlights slot 2 and a streak of 10
		// highlights slot 6.
		int index = Mathf.Min(daysInSequence, 7) - 1;

		currentDayEffect.SetParent(DailyRewardDaysViews[index].completeEffect.transform.parent, false);
		currentDayEffect.gameObject.SetActive(true);

		GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);

		for (int i = 0; i < DailyRewardDaysViews.Length; i++)
		{
			// prize has keys 1 to 7 only, so slot i shows prize[i + 1] and the array can hold at
			// most seven views.
			DailyRewardDaysViews[i].goldValueLabel.text = prize[i + 1].ToString();
			DailyRewardDaysViews[i].dayNumberLabel.text = LanguageManager.Instance.GetTextValue("day") + " " + (i + 1).ToString();
			// The last slot stands for day seven and beyond, so it gets a "+" and is never marked
			// complete.
			if (i == DailyRewardDaysViews.Length - 1)
				DailyRewardDaysViews[i].dayNumberLabel.text += "+";
			else if (i + 1 < Tapitalist.GameLoader.Instance.daysInSequence)
			{
				DailyRewardDaysViews[i].completeEffect.SetActive(true);
			}
			else
			{
				DailyRewardDaysViews[i].completeEffect.SetActive(false);
			}
		}
	}

	private void Close()
	{
		int money;
		// Streaks longer than seven keep paying the day-seven reward, so a streak of 12 pays
		// prize[7], which is 10 gold.
		if (daysInSequence >= 1 && daysInSequence <= 7)
		{
			money = prize[daysInSequence];
		}
		else
		{
			money = prize[7];
		}

		Tapitalist.GameLoader.Instance.player.Gold += money;
		GameResources.Instance.PlaySound(GameResources.SoundsType.GoldAdded);

		Tapitalist.GameLoader.Instance.CloseModal();
	}


	private void Init()
	{
		prize[1] = 2;
		prize[2] = 4;
		prize[3] = 5;
		prize[4] = 6;
		prize[5] = 7;
		prize[6] = 8;
		prize[7] = 10;
	}
}
