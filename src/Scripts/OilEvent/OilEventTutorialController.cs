/*
 * Decides at startup whether the event tutorial runs, using a flag saved under
 * "oilEventTutorialStatus". If it is not completed, instantiates the tutorial prefab under
 * mainUIRect and raises tutorialStarted. BaseTutorialCompleted saves the flag, reports analytics,
 * raises tutorialFinished and removes the prefab.
 */
using System;
using UnityEngine;

namespace OilEvent
{
	public class OilEventTutorialController : MonoBehaviour
	{
		[SerializeField]
		private RectTransform mainUIRect;

		private GameObject tutorialObj;

		private bool _isTutorialCompleted;

		public static OilEventTutorialController instance { get; private set; }

		public bool isTutorialCompleted
		{
			get
			{
				return _isTutorialCompleted;
			}
			set
			{
				_isTutorialCompleted = value;
				// Every assignment is written through to PlayerPrefsSaves.
				PlayerPrefsSaves.SetBool("oilEventTutorialStatus", _isTutorialCompleted);
			}
		}

		public static event Action tutorialStarted;

		public static event Action tutorialFinished;

		private void Awake()
		{
			// Loads into the field, not the property, so reading the saved flag does not write it
			// back.
			_isTutorialCompleted = PlayerPrefsSaves.GetBool("oilEventTutorialStatus");
			instance = this;
		}

		private void Start()
		{
			if (!isTutorialCompleted)
			{
				tutorialObj = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Tutorial/Event/Tutorial"), mainUIRect);
				if (OilEventTutorialController.tutorialStarted != null)
				{
					OilEventTutorialController.tutorialStarted();
				}
			}
		}

		public void BaseTutorialCompleted()
		{
			isTutorialCompleted = true;
			GameAnalytics.Instance.SendOilEventTutorialFinished();
			if (OilEventTutorialController.tutorialFinished != null)
			{
				OilEventTutorialController.tutorialFinished();
			}
			if (tutorialObj != null)
			{
				UnityEngine.Object.Destroy(tutorialObj);
			}
		}
	}
}
