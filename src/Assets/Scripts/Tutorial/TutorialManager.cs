using System;
using System.Collections.Generic;
using UnityEngine;
using Tapitalist;

// Туториал: текущий шаг (сохраняется как tutorialStep), окна шагов и переходы между ними.
// Окна шагов создаются под этим объектом (Canvas).
public class TutorialManager : MonoBehaviour
{
	// порядок важен: шаги сравниваются через < и >, номер шага сохраняется
	public enum TutorialStep
	{
		Zero,							// TutorialStep0: новая игра, тапы по хот-догу и первое улучшение
		FirstBuy,						// TutorialStep1: покупка пончиков за баксы (за полцены)
		FirstLockedDialog,				// TutorialStep2: пиццерии нужен стафф, оплата баксами и переход в магазин
		TeachToBuyStuff,				// TutorialStep3: трейлер в магазине (MarketCanvas -> PlayPurchaseStuff)
		TeachToPlaceStuffOnLocation,	// TutorialStep4: трейлер на домашней локации, идёт отдельно (UIHomeLocation)
		TeachToBuyBooster50Percents,	// TutorialStep5: бустер процентов по тапу на бургерную
		TeachToAccelerateBusinessTimer,	// TutorialStep6: ускорение стройки кофейни за золото
		TeachToHireManager_1,			// TutorialStep8Part1: кнопка меню на локации
		TeachToHireManager_2,			// TutorialStep8Part2: кнопка менеджеров в меню (MenuCanvas -> PlayManagerTutorial)
		TeachToHireManager_3,			// TutorialStep8Part3: найм Mustard на хот-дог
		BuyBuckShopItems,				// без окна: до него магазин ведёт к стаффу за баксы
		WaterAd,						// без окна: до него магазин показывает стрелку на дешёвый стафф
		Booster2X,						// TutorialStep15: первая локация заполнена (PlayLevel0IsDoneTutorial), бустер
		Walkthrough_2_1,				// TutorialStep7: свайп на вторую локацию и покупка автопресса
		TeachToOpenBusiness_2_2,		// без окна: подсказки ведут к стаффу автомойки
		ManagerPressed,					// TutorialStep11: сбор кошелька менеджера с хот-дога
		UpgradePump,					// без окна: с него работает кнопка менеджера в нефтяном событии
		TeachToUpgradeManagerWallet_1,	// TutorialStep12Part1: кошелёк менеджера на локации
		TeachToUpgradeManagerWallet_2,	// TutorialStep12Part2: кнопка менеджеров
		RebuyManager,					// TutorialStep12Part3: золотой кошелёк менеджера
		TeachToResetGameProgress_1,		// TutorialStep15Part1: кнопка меню на локации
		TeachToResetGameProgress_2,		// TutorialStep15Part2: кнопка обнуления в меню (MenuCanvas -> PlayZeroTutorial)
		SecondLocation_RebuyGame,		// TutorialResetGameProgress_Special: экран обнуления
		StoryFacebook,					// без окна: после него показывается кнопка Facebook
		GiftFromFriends_1,				// без окна: с него подсказка оценить игру
		Finished						// туториал пройден
	}

	private const string HOME_LOCATION_TUTORIAL_SAVE = "homeLocationTutorialStatus";

	// окно шага - префаб "Tutorial/Tutorial" + шаг с поведением шага
	private static readonly Dictionary<TutorialStep, Type> stepBehaviours = new Dictionary<TutorialStep, Type>
	{
		{ TutorialStep.Zero, typeof(TutorialStep0) },
		{ TutorialStep.FirstBuy, typeof(TutorialStep1) },
		{ TutorialStep.FirstLockedDialog, typeof(TutorialStep2) },
		{ TutorialStep.TeachToBuyStuff, typeof(TutorialStep3) },
		{ TutorialStep.TeachToBuyBooster50Percents, typeof(TutorialStep5) },
		{ TutorialStep.TeachToAccelerateBusinessTimer, typeof(TutorialStep6) },
		{ TutorialStep.TeachToHireManager_1, typeof(TutorialStep8Part1) },
		{ TutorialStep.TeachToHireManager_2, typeof(TutorialStep8Part2) },
		{ TutorialStep.TeachToHireManager_3, typeof(TutorialStep8Part3) },
		{ TutorialStep.Booster2X, typeof(TutorialStep15) },
		{ TutorialStep.Walkthrough_2_1, typeof(TutorialStep7) },
		{ TutorialStep.ManagerPressed, typeof(TutorialStep11) },
		{ TutorialStep.TeachToUpgradeManagerWallet_1, typeof(TutorialStep12Part1) },
		{ TutorialStep.TeachToUpgradeManagerWallet_2, typeof(TutorialStep12Part2) },
		{ TutorialStep.RebuyManager, typeof(TutorialStep12Part3) },
		{ TutorialStep.TeachToResetGameProgress_1, typeof(TutorialStep15Part1) },
		{ TutorialStep.TeachToResetGameProgress_2, typeof(TutorialStep15Part2) },
		{ TutorialStep.SecondLocation_RebuyGame, typeof(TutorialResetGameProgress_Special) }
	};

	// эти шаги ждут своего Play*, остальные шаги с окном идут сразу за предыдущим
	private static readonly TutorialStep[] calledSteps =
	{
		TutorialStep.TeachToBuyStuff,
		TutorialStep.TeachToBuyBooster50Percents,
		TutorialStep.TeachToHireManager_2,
		TutorialStep.Booster2X,
		TutorialStep.TeachToResetGameProgress_2
	};

	// окно этих шагов стоит на экране, который открыл предыдущий шаг: после перезапуска урок идёт с первой части
	private static readonly Dictionary<TutorialStep, TutorialStep> restartSteps = new Dictionary<TutorialStep, TutorialStep>
	{
		{ TutorialStep.TeachToHireManager_3, TutorialStep.TeachToHireManager_1 },
		{ TutorialStep.RebuyManager, TutorialStep.TeachToUpgradeManagerWallet_1 },
		{ TutorialStep.SecondLocation_RebuyGame, TutorialStep.TeachToResetGameProgress_1 }
	};

	private static TutorialManager _instance;
	public static TutorialManager Instance
	{
		get { return _instance; }
	}

	public static event Action<bool> tutorialActivated;

	public TutorialStep Step { get; set; }
	public bool IsPlayingTutorialStep { get; private set; }

	private GameObject stepObject;

	void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;

		// окно шага домашней локации создаёт UIHomeLocation
		StepPrefab(TutorialStep.TeachToPlaceStuffOnLocation, typeof(TutorialStep4));
	}

	void Start()
	{
		if (restartSteps.ContainsKey(Step))
		{
			Step = restartSteps[Step];
		}
		if (Step != TutorialStep.Finished && !stepBehaviours.ContainsKey(Step))
		{
			NextStep();
		}
		if (IsPlayedAtOnce(Step))
		{
			PlayStep();
		}
	}

	public void DidFinishTutorialStep()
	{
		GameAnalytics.Instance.SendTutorialStepFinishedEvent((int)Step);
		GameAnalytics.Instance.SendTutorialOverToFacebook(Step);
		Destroy(stepObject);
		IsPlayingTutorialStep = false;

		NextStep();
		GameAnalytics.Instance.SendTutorialStepEvent((int)Step);
		if (IsPlayedAtOnce(Step))
		{
			PlayStep();
		}
		else if (tutorialActivated != null)
		{
			tutorialActivated(false);
		}
		GameLoader.Instance.Invoke("Save", 0f);
	}

	public void PlayPurchaseStuff()
	{
		PlayStep();
	}

	public void PlayBoosterPercenets50Tutorial()
	{
		PlayStep();
	}

	public void PlayManagerTutorial()
	{
		PlayStep();
	}

	public void PlayZeroTutorial()
	{
		PlayStep();
	}

	// первая локация заполнена или вторая куплена за золото: пропущенные шаги до бустера больше не нужны
	public void PlayLevel0IsDoneTutorial()
	{
		if (IsPlayingTutorialStep)
		{
			return;
		}
		Step = TutorialStep.Booster2X;
		PlayStep();
	}

	public void HomeLocationTutorialCompleted(bool isCompleted)
	{
		PlayerPrefsSaves.SetBool(HOME_LOCATION_TUTORIAL_SAVE, isCompleted);
	}

	public bool IsHomeLocationTutorialCompleted()
	{
		return PlayerPrefsSaves.GetBool(HOME_LOCATION_TUTORIAL_SAVE);
	}

	private void PlayStep()
	{
		if (IsPlayingTutorialStep)
		{
			return;
		}

		switch (Step)
		{
			case TutorialStep.FirstBuy:
				GameLoader.Instance.currentBusinessSignal = GameLoader.Instance.businesses[Business.Name.Donuts];
				break;
			case TutorialStep.FirstLockedDialog:
				GameLoader.Instance.currentBusinessSignal = GameLoader.Instance.businesses[Business.Name.Pizzeria];
				break;
		}

		stepObject = Instantiate(StepPrefab(Step, stepBehaviours[Step]), transform);
		IsPlayingTutorialStep = true;
		if (tutorialActivated != null)
		{
			tutorialActivated(true);
		}
	}

	// шаги без окна только отмечают, докуда дошёл игрок
	private void NextStep()
	{
		do
		{
			Step++;
		}
		while (Step != TutorialStep.Finished && !stepBehaviours.ContainsKey(Step));
	}

	private bool IsPlayedAtOnce(TutorialStep step)
	{
		return stepBehaviours.ContainsKey(step) && Array.IndexOf(calledSteps, step) < 0;
	}

	private GameObject StepPrefab(TutorialStep step, Type behaviour)
	{
		GameObject prefab = Resources.Load<GameObject>("Tutorial/Tutorial" + step.ToString());
		if (prefab.GetComponent(behaviour) == null)
		{
			prefab.AddComponent(behaviour);
		}
		return prefab;
	}
}
