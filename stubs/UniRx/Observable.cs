// Stand-in for UniRx (UniRx.Observable): EveryUpdate fed by the engine stand-in's frame loop, Where, Subscribe.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        internal class Source<T> : IObservable<T>
        {
            public Func<IObserver<T>, IDisposable> subscribe;
            public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
        }

        internal class Observer<T> : IObserver<T>
        {
            public Action<T> onNext;
            public void OnNext(T value) => onNext(value);
            public void OnError(Exception error) => throw error;
            public void OnCompleted() { }
        }

        class Subscription : IDisposable
        {
            public Action handler;

            public void Dispose()
            {
                Engine.FrameUpdated -= handler;
                frameHandlers.Remove(handler);
            }
        }

        internal static readonly List<Action> frameHandlers = new List<Action>();

        public static IObservable<long> EveryUpdate()
        {
            return new Source<long>
            {
                subscribe = observer =>
                {
                    long frame = 0;
                    Action handler = () =>
                    {
                        try { observer.OnNext(frame++); }
                        catch (Exception e) { Debug.LogException(e); }
                    };
                    Engine.FrameUpdated += handler;
                    frameHandlers.Add(handler);
                    return new Subscription { handler = handler };
                }
            };
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return new Source<T>
            {
                subscribe = observer => source.Subscribe(new Observer<T> { onNext = x => { if (predicate(x)) observer.OnNext(x); } })
            };
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new Observable.Observer<T> { onNext = onNext });
        }
    }

    public static class UniRxStandIn
    {
        public static void Reset()
        {
            foreach (Action handler in Observable.frameHandlers)
                Engine.FrameUpdated -= handler;
            Observable.frameHandlers.Clear();
        }
    }
}
