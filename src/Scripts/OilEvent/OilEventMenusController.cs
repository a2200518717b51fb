/*
 * Keeps a stack of menu screens opened over the event location and a single modal slot, switching
 * scenes in GameLoader.Instance.scenesArray by the menu's enum value. ShowMenu hides the current
 * top scene and the location, pushes the new menu and activates its scene. CloseMenu also runs on
 * the UI's close request; it pops and hides the top scene and re-shows the one beneath. A modal
 * that is open when a menu is shown gets closed, and it is reopened once the last menu closes.
 */
using System.Collections.Generic;
using Tapitalist;
using UnityEngine;

namespace OilEvent
{
	public class OilEventMenusController : MonoBehaviour
	{
		/// <summary>
		/// Each value is cast to int and used directly as an index into scenesArray, so the numbers
		/// must match that array's slots.
		/// </summary>
		public enum MenuTypes
		{
			None,
			Bank = 1,
			Manager = 3,
			OilEventFinalMenu = 34
		}

		public static OilEventMenusController instance { get; private set; }

		public int managerBusinessIndex { get; set; }

		public Business.Name managerBusinessName { get; set; }

		public Manager managerSignal { get; set; }

		[SerializeField]
		private GameObject locationObj;

		[SerializeField]
		private OilEventUIBehaviour uiScript;

		private Stack<int> screensIndex = new Stack<int>();

		private bool isModalOpened;

		private ModalName openedModalName;

		/// <summary>
		/// Set when ShowMenu closes a modal; CloseMenu reopens openedModalName once the stack is
		/// empty.
		/// </summary>
		private bool isRestoreModal;

		private void Awake()
		{
			if (instance == null)
			{
				instance = this;
				uiScript.ScreenCloseRequested += CloseMenu;
			}
			else if (instance != this)
			{
				Destroy(base.gameObject);
			}
		}

		public void ShowMenu(MenuTypes menuTypes)
		{
			if (screensIndex.Count > 0)
			{
				GameLoader.Instance.scenesArray[screensIndex.Peek()].SetActive(false);
			}
			if (isModalOpened)
			{
				CloseModal();
				isRestoreModal = true;
			}
			locationObj.SetActive(false);
			uiScript.ShowScreenFooter();
			screensIndex.Push((int)menuTypes);
			if (menuTypes == MenuTypes.Manager)
			{
				ManagersCanvas.activatePanel = false;
				ManagersCanvas.SetManagerFilter(managerBusinessIndex, managerBusinessName);
				GameLoader.Instance.scenesArray[screensIndex.Peek()].SetActive(true);
			}
			else if (menuTypes == MenuTypes.Bank)
			{
				GameLoader.Instance.scenesArray[screensIndex.Peek()].SetActive(true);
			}
		}

		public void ShowBoosterMenu(Booster.BoosterType boosterType)
		{
			switch (boosterType)
			{
			case Booster.BoosterType.BoosterAcceleration:
				BoosterModalBase.SetBooster(OilEventController.instance.booster2X, isMainLocation: false);
				break;
			case Booster.BoosterType.Booster100Percents:
				BoosterModalBase.SetBooster(OilEventController.instance.boosterPercent, isMainLocation: false);
				break;
			case Booster.BoosterType.Booster300Percents:
				BoosterModalBase.SetBooster(OilEventController.instance.booster300Percents, isMainLocation: false);
				break;
			}
			// Every booster type opens this same modal; an unmatched type opens it without calling
			// SetBooster.
			ShowModal(ModalName.Booster2XFaster);
		}

		public void ShowModal(ModalName modalName)
		{
			isModalOpened = true;
			openedModalName = modalName;
			uiScript.gameObject.SetActive(value: false);
			ModalManager.Instance.Show(modalName, isShown: true);
		}

		public void CloseModal()
		{
			if (isModalOpened)
			{
				uiScript.gameObject.SetActive(value: true);
				ModalManager.Instance.Show(openedModalName, isShown: false);
				isModalOpened = false;
			}
		}

		public void CloseMenu()
		{
			if (screensIndex.Count == 0)
			{
				Debug.Log("No screen opened!");
				return;
			}
			locationObj.SetActive(value: true);
			uiScript.ShowMainFooter();
			GameLoader.Instance.scenesArray[screensIndex.Pop()].SetActive(value: false);
			if (screensIndex.Count > 0)
			{
				// Pops rather than peeks because ShowMenu pushes the value again. Example: with
				// stack [1, 3], scene 3 is hidden, 1 is popped, and ShowMenu(Bank) pushes 1 and
				// activates scene 1.
				ShowMenu((MenuTypes)screensIndex.Pop());
			}
			else if (isRestoreModal)
			{
				ShowModal(openedModalName);
				isRestoreModal = false;
			}
		}

		private void OnDestroy()
		{
			uiScript.ScreenCloseRequested -= CloseMenu;
		}
	}
}
