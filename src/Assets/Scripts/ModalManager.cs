using UnityEngine;
using UnityEngine.UI;

// показывает и прячет модальные окна: каждое окно - дочерний объект с именем из ModalName
public class ModalManager : MonoBehaviour
{
	// всплывающие окна вне очереди GameLoader.modalsQueue, закрываются своей кнопкой CloseButton
	public enum PopUpModals
	{
		secondConditionalModal
	}

	static private ModalManager _instance;
	static public ModalManager Instance
	{
		get { return _instance; }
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

		// окно улучшения показывает бизнес, который только что улучшили
		Tapitalist.BusinessWrapper.businessUpgrade += transform.Find(ModalName.UpgradeBusinessModal.ToString()).GetComponent<UpgradeBusinessModal>().UpdateBusiness;

		foreach (PopUpModals popUp in System.Enum.GetValues(typeof(PopUpModals)))
		{
			GameObject popUpObject = transform.Find(popUp.ToString()).gameObject;
			popUpObject.SetActive(false);
			popUpObject.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(() => ClosePopUpModal(popUpObject));
		}
	}

	public void Show(ModalName modal, bool isShown)
	{
		transform.Find(modal.ToString()).gameObject.SetActive(isShown);
	}

	public void ShowPopUpModal(PopUpModals modal)
	{
		transform.Find(modal.ToString()).gameObject.SetActive(true);
		GameResources.Instance.PlaySound(GameResources.SoundsType.ModalOpened);
	}

	private void ClosePopUpModal(GameObject popUpObject)
	{
		GameResources.Instance.PlaySound(GameResources.SoundsType.ModalClosed);
		popUpObject.SetActive(false);
	}
}
