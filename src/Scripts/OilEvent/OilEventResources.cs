/*
 * Holds the event's inspector-assigned sprites and sounds and maps manager names and resource
 * types to fixed array slots, logging a warning and returning null for unmapped values.
 */
using UnityEngine;

namespace OilEvent
{
	public class OilEventResources : MonoBehaviour
	{
		[SerializeField]
		private Sprite[] managersSprites;

		[SerializeField]
		private Sprite[] resourceSprites;

		[SerializeField]
		private AudioClip _oilSound;

		[SerializeField]
		private AudioClip _petrolSound;

		[SerializeField]
		private Sprite[] buttonManagerSprites;

		public AudioClip oilSound
		{
			get
			{
				return _oilSound;
			}
		}

		public AudioClip petrolSound
		{
			get
			{
				return _petrolSound;
			}
		}

		public Sprite GetManagerSprite(Manager.Name managerName)
		{
			// Slots 0 to 2 of managersSprites must be ordered OilyGuy, Stonefeller, MrMocker in
			// the inspector.
			switch (managerName)
			{
			case Manager.Name.OilyGuy:
				return managersSprites[0];
			case Manager.Name.Stonefeller:
				return managersSprites[1];
			case Manager.Name.MrMocker:
				return managersSprites[2];
			default:
				Debug.LogWarning("No such sprite!");
				return null;
			}
		}

		public Sprite GetButtonManagerSprite(Manager.Name managerName)
		{
			// Only two button sprites are mapped, so MrMocker falls to the default and gets null.
			switch (managerName)
			{
			case Manager.Name.OilyGuy:
				return buttonManagerSprites[0];
			case Manager.Name.Stonefeller:
				return buttonManagerSprites[1];
			default:
				Debug.LogWarning("No such sprite!");
				return null;
			}
		}

		public Sprite GetResourceSprite(OilEventController.ResourcesType resourcesType)
		{
			// resourceSprites is read as Oil, Gas, Gold at slots 0 to 2.
			switch (resourcesType)
			{
			case OilEventController.ResourcesType.Oil:
				return resourceSprites[0];
			case OilEventController.ResourcesType.Gas:
				return resourceSprites[1];
			case OilEventController.ResourcesType.Gold:
				return resourceSprites[2];
			default:
				Debug.LogWarning("No such resource!");
				return null;
			}
		}
	}
}
