/*
 * Holds the handlers for one typed event. Subscribe adds a handler and returns a Subscription that
 * removes it. Publish calls each handler in the order it subscribed.
 */
using System;
using System.Collections.Generic;

public class AggregatedEvent<T>
{
    private readonly List<Action<T>> handlers = new List<Action<T>>();

    public Subscription Subscribe(Action<T> handler)
    {
        handlers.Add(handler);
        return new Subscription(() => handlers.Remove(handler));
    }

    public void Publish(T value)
    {
        // копия: обработчик может отписаться или подписать новый
        foreach (Action<T> handler in handlers.ToArray())
        {
            handler(value);
        }
    }
}
