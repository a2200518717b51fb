/*
 * Two-value form of the same event. Subscribe adds a handler and hands back a Subscription that
 * removes it. Publish calls every handler with both values.
 */
using System;
using System.Collections.Generic;

public class AggregatedEvent<T1, T2>
{
    private readonly List<Action<T1, T2>> handlers = new List<Action<T1, T2>>();

    public Subscription Subscribe(Action<T1, T2> handler)
    {
        handlers.Add(handler);
        return new Subscription(() => handlers.Remove(handler));
    }

    public void Publish(T1 value1, T2 value2)
    {
        // копия: обработчик может отписаться или подписать новый
        foreach (Action<T1, T2> handler in handlers.ToArray())
        {
            handler(value1, value2);
        }
    }
}
