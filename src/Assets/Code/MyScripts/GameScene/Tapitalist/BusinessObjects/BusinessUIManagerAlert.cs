/*
 * Shows or hides an alert icon over one business in response to ManagerNotifications events that
 * carry a manager index and a business number. The icon is created once from the UI/AlertManager
 * resource. If ManagerNotifications does not exist yet, the subscription is deferred to a
 * coroutine on the business's BusinessWrapper. lastManagerIndex holds the index recorded since the
 * last reset, so the icon appears only when a higher index arrives. Dispose is where the handlers
 * are detached.
 */
using System;

using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Tapitalist;

public class BusinessUIManagerAlert : IDisposable
{
    /// <summary>
    /// Offset from the parent. SpawnObject negates x for odd business numbers, so those get -11.7.
    /// </summary>
    static readonly Vector2 ALERT_ICO_POSITION = new Vector2(11.7f, 12.3f);

    int lastManagerIndex = -1;
    
    GameObject alertIco;
    Business business;
    bool isDisposed;

    /// <summary>
    /// SpawnObject must run before UpdateState, because UpdateState may call Show, which uses the
    /// icon.
    /// </summary>
    public BusinessUIManagerAlert(Business business, Transform parentTransform, Transform businessTransform)
    {
        this.business = business;

        if (ManagerNotifications.instance != null)
        {
            ManagerNotifications.instance.raiseLocalNotification += RaiseLocalNotificationHandler;
        }
        else
        {
            businessTransform.GetComponent<BusinessWrapper>().StartCoroutine(SubscribeToEventRoutine());
        }

        SpawnObject(parentTransform);
        UpdateState(business);
    }

    /// <summary>
    /// A managed business hides the icon. An unmanaged one resets lastManagerIndex to -1, so the
    /// next valid index shows it again.
    /// </summary>
    public void UpdateState(Business business)
    {
        this.business = business;

        if (business.HasManager)
        {
            Show(false);
        }
        else
        {
            lastManagerIndex = -1;
        }
    }

    /// <summary>
    /// Waits one frame at a time for ManagerNotifications. The isDisposed check afterwards keeps a
    /// disposed alert from subscribing late.
    /// </summary>
    private IEnumerator SubscribeToEventRoutine() {
        while (ManagerNotifications.instance == null) {
            yield return null;
        }
        if (isDisposed) {
            yield break;
        }
        ManagerNotifications.instance.raiseLocalNotification += RaiseLocalNotificationHandler;
    }

    private void SpawnObject(Transform parentTransform)
    {
        if (alertIco != null)
        {
            return;
        }

        alertIco = GameObject.Instantiate(Resources.Load<GameObject>("UI/AlertManager"), parentTransform);

        Vector2 position = ALERT_ICO_POSITION;
        if (business.number % 2 != 0)
        {
            position.x *= -1;
        }
        alertIco.GetComponent<RectTransform>().anchoredPosition = position;

        Show(false);
    }

    public void Show(bool show) {
        alertIco.SetActive(show);
    }

    /// <summary>
    /// Hides the icon when no index has been recorded since the last reset.
    /// </summary>
    public void HideIfNoAffordableManagers() {
        if (lastManagerIndex == -1) {
            Show(false);
        }
    }

    /// <summary>
    /// Ignores other businesses. The icon hides for a managed business, one below Level1, or index
    /// -1, which also resets the record. Otherwise it shows only for an index above the record. A
    /// lower index lowers the record without touching the icon, so after 2 and then 1, a later 2
    /// shows it again.
    /// </summary>
    private void RaiseLocalNotificationHandler(int managerIndex, int busIndex)
    {
        if (business.number == busIndex)
        {
            if (business.HasManager || business.state < Business.State.Level1 || managerIndex == -1)
            {
                if (managerIndex == -1) {
                    lastManagerIndex = managerIndex;
                }
                Show(false);
            }
            else
            {
                if (managerIndex > lastManagerIndex)
                {
                    Show(true);
                    lastManagerIndex = managerIndex;
                }
                else if (managerIndex < lastManagerIndex)
                {
                    lastManagerIndex = managerIndex;
                }
            }
        }
    }

    private void RaiseNotificationHandler(bool isShow)
    {
    }

    /// <summary>
    /// Sets isDisposed first so a pending subscription coroutine exits; if ManagerNotifications is
    /// gone, there is nothing to detach.
    /// </summary>
    public void Dispose()
    {
        isDisposed = true;
        if (ManagerNotifications.instance == null)
        {
            return;
        }
        ManagerNotifications.instance.raiseLocalNotification -= RaiseLocalNotificationHandler;
        ManagerNotifications.instance.raiseNotification -= RaiseNotificationHandler;
    }
}
