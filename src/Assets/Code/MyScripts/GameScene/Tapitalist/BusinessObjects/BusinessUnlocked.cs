/*
 * Static event hub: UnlockBusiness passes a business to every subscriber, and does nothing when
 * none are registered.
 */
using Tapitalist;
using UnityEngine;

public static class BusinessUnlocked {
    public delegate void BusinessUnlockedEvent(Business business);

    public static event BusinessUnlockedEvent businessUnlocked;

    public static void UnlockBusiness(Business business) {
        if (businessUnlocked != null) {
            businessUnlocked(business);
        }
    }
}
