/*
 * Shows rewarded video ads through one instance that persists across scenes: the first Awake keeps
 * itself and initializes the ads service, and later copies destroy themselves. Each public method
 * shows the same placement through ShowRewardedVideo, each with its own reward: a game booster, an
 * event booster, a repeat of an already credited reward, or free gold. The reward runs only when
 * the video reports Finished. Skipped or failed views still raise rewardVideoFinished, with false,
 * so listening windows learn the result either way.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Tapitalist;

// видео за награду: показывает ролик, выдаёт награду, если он досмотрен, и сообщает окнам результат
public class Ads : MonoBehaviour
{
	public delegate void RewardVideoFinished(GameAnalytics.RewardedVideoType rewardType, bool isSuccessful);
	public static event RewardVideoFinished rewardVideoFinished;

	static Ads _instance;
	public static Ads Instance
	{
		get { return _instance; }
	}

	const string GAME_ID = "YOUR_UNITY_ADS_GAME_ID";
	const string REWARDED_VIDEO_PLACEMENT = "rewardedVideo";

	public bool IsReady
	{
		get { return Advertisement.IsReady(REWARDED_VIDEO_PLACEMENT); }
	}

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);

		Advertisement.Initialize(GAME_ID);
	}

	public void Booster2X(GameAnalytics.RewardedVideoType t)
	{
		ShowRewardedVideo(t, () => GameLoader.Instance.BuyBooster(0, false));
	}

	public void BoosterReward(GameAnalytics.RewardedVideoType t)
	{
		ShowRewardedVideo(t, () => GameLoader.Instance.BuyBooster(1, false));
	}

	public void Booster300Percents(GameAnalytics.RewardedVideoType t)
	{
		ShowRewardedVideo(t, () => GameLoader.Instance.BuyBooster(2, false));
	}

	public void Booster2XEvent(GameAnalytics.RewardedVideoType t)
	{
		ShowRewardedVideo(t, () => BuyBooster(OilEvent.OilEventController.instance.booster2X));
	}

	public void BoosterRewardEvent(GameAnalytics.RewardedVideoType t)
	{
		ShowRewardedVideo(t, () => BuyBooster(OilEvent.OilEventController.instance.boosterPercent));
	}

	public void Booster300PercentsEvent(GameAnalytics.RewardedVideoType t)
	{
		ShowRewardedVideo(t, () => BuyBooster(OilEvent.OilEventController.instance.booster300Percents));
	}

	// окна уже начислили награду один раз, ролик удваивает её
	public void DoubleRewardGreeting(long reward, GameAnalytics.RewardedVideoType t)
	{
		ShowRewardedVideo(t, () => GameLoader.Instance.player.Balance += reward);
	}

	public void DoubleRewardNewPlayerLevel(long reward, GameAnalytics.RewardedVideoType t)
	{
		ShowRewardedVideo(t, () => GameLoader.Instance.player.Balance += reward);
	}

	public void DoubleRewardNewStar(long reward, GameAnalytics.RewardedVideoType t)
	{
		ShowRewardedVideo(t, () => GameLoader.Instance.player.Balance += reward);
	}

	public void FreeGoldAd(GameAnalytics.RewardedVideoType t)
	{
		ShowRewardedVideo(t, () =>
		{
			GameLoader.Instance.player.freeGold.Activate();
			// The free gold button is hidden only when the UI canvas exists; the gold is activated
			// regardless.
			if (UICanvas.Instance != null)
			{
				UICanvas.Instance.EnableFreeGoldButton(false);
			}
		});
	}

	void ShowRewardedVideo(GameAnalytics.RewardedVideoType rewardType, Action giveReward)
	{
		// приложение теряет фокус на время ролика: приветственное окно при возврате не нужно
		GameLoader.Instance.WatchAd = true;

		ShowOptions options = new ShowOptions();
		// Whatever the result, the callback first clears WatchAd; the reward and the analytics
		// event follow only on Finished, and the event is raised last.
		options.resultCallback = result =>
		{
			GameLoader.Instance.WatchAd = false;
			bool isSuccessful = result == ShowResult.Finished;
			if (isSuccessful)
			{
				giveReward();
				GameAnalytics.Instance.SendRewardedVideoType(rewardType);
			}
			if (rewardVideoFinished != null)
			{
				rewardVideoFinished(rewardType, isSuccessful);
			}
		};
		Advertisement.Show(REWARDED_VIDEO_PLACEMENT, options);
	}

	/// <summary>
	/// After an event booster is bought, the UI canvas, when present, rebuilds its booster list and
	/// buttons.
	/// </summary>
	void BuyBooster(Booster booster)
	{
		booster.Buy(false);
		if (UICanvas.Instance != null)
		{
			UICanvas.Instance.InitializeBoosters();
			UICanvas.Instance.UpdateBoostersButtons();
		}
	}
}
