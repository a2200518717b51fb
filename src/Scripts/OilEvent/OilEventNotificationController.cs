/*
 * Tells listeners, for each manager category, whether the unattached manager of that category can
 * be afforded. Resource changes from OilEventController and gold changes from Player map the
 * resource to a category (Oil 0, Gas 1, Gold 2). The code then compares that manager's price with
 * the resource amount and raises ManagerCategoryStatusChanged. Initial states are emitted one
 * frame after Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace OilEvent
{
	public class OilEventNotificationController : MonoBehaviour
	{
		private Dictionary<int, Manager> managersByCategory = new Dictionary<int, Manager>();

		public static event Action<int, bool> ManagerCategoryStatusChanged;

		private void Awake()
		{
			// Requires OilEventController.instance to be set before this Awake runs.
			OilEventController.instance.ResourcesAmountChanged += ResourceAmountChanged;
			Player.GoldChanged += GoldAmountChanged;
		}

		private void GoldAmountChanged(object sender, EventArgs e)
		{
			ResourceAmountChanged(OilEventController.ResourcesType.Gold);
		}

		private void Start()
		{
			// Add throws on a repeated category, and CheckManagerCategory expects categories 0, 1
			// and 2 to be present.
			foreach (Manager manager in OilEventController.instance.managersDict.Values)
			{
				managersByCategory.Add(manager.category, manager);
			}
			StartCoroutine(EmitFirstEvents());
		}

		private IEnumerator EmitFirstEvents()
		{
			// Waiting one frame lets objects that subscribe in their own Start receive the initial
			// status.
			yield return null;
			ResourceAmountChanged(OilEventController.ResourcesType.Oil);
			ResourceAmountChanged(OilEventController.ResourcesType.Gas);
			ResourceAmountChanged(OilEventController.ResourcesType.Gold);
		}

		private void ResourceAmountChanged(OilEventController.ResourcesType resourcesType)
		{
			int categoryIndex = 0;
			switch (resourcesType)
			{
			case OilEventController.ResourcesType.Oil:
				categoryIndex = 0;
				break;
			case OilEventController.ResourcesType.Gas:
				categoryIndex = 1;
				break;
			case OilEventController.ResourcesType.Gold:
				categoryIndex = 2;
				break;
			}
			CheckManagerCategory(resourcesType, categoryIndex);
		}

		private void CheckManagerCategory(OilEventController.ResourcesType resourcesType, int categoryIndex)
		{
			// Attached managers raise nothing. Example: price 500 with oilAmount 499 sends (0,
			// false); with oilAmount 500 it sends (0, true).
			if (!managersByCategory[categoryIndex].IsAttachedToBizz)
			{
				switch (resourcesType)
				{
				case OilEventController.ResourcesType.Oil:
					RaiseManagerCategoryNotification(categoryIndex, managersByCategory[categoryIndex].price <= OilEventController.instance.oilAmount);
					break;
				case OilEventController.ResourcesType.Gas:
					RaiseManagerCategoryNotification(categoryIndex, managersByCategory[categoryIndex].price <= OilEventController.instance.gasAmount);
					break;
				case OilEventController.ResourcesType.Gold:
					RaiseManagerCategoryNotification(categoryIndex, managersByCategory[categoryIndex].price <= OilEventController.instance.goldAmount);
					break;
				}
			}
		}

		private void RaiseManagerCategoryNotification(int categoryIndex, bool isAvailable)
		{
			if (OilEventNotificationController.ManagerCategoryStatusChanged != null)
			{
				OilEventNotificationController.ManagerCategoryStatusChanged(categoryIndex, isAvailable);
			}
		}

		private void OnDestroy()
		{
			OilEventController.instance.ResourcesAmountChanged -= ResourceAmountChanged;
			Player.GoldChanged -= GoldAmountChanged;
		}
	}
}
