/*
 * Holds one unsubscribe action and runs it at most once; later calls do nothing.
 */
using System;

public class Subscription
{
    private Action unsubscribe;

    public Subscription(Action unsubscribe)
    {
        this.unsubscribe = unsubscribe;
    }

    public void Unsubscribe()
    {
        if (unsubscribe != null)
        {
            unsubscribe();
            unsubscribe = null;
        }
    }
}
