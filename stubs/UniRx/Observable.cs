// Stand-in for UniRx (UniRx.Observable): EveryUpdate fed by the engine stand-in's frame loop, Where, Subscribe.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        class AnonymousObservable<T> : IObservable<T>
        {
            readonly Func<IObserver<T>, IDisposable> subscribe;

            public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
            {
                this.subscribe = subscribe;
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                return subscribe(observer);
            }
        }

        internal class AnonymousObserver<T> : IObserver<T>
        {
            readonly Action<T> onNext;

            public AnonymousObserver(Action<T> onNext)
            {
                this.onNext = onNext;
            }

            public void OnNext(T value)
            {
                onNext(value);
            }

            public void OnError(Exception error)
            {
                throw error;
            }

            public void OnCompleted()
            {
            }
        }

        internal class Disposable : IDisposable
        {
            Action dispose;

            public Disposable(Action dispose)
            {
                this.dispose = dispose;
            }

            public void Dispose()
            {
                dispose?.Invoke();
                dispose = null;
            }
        }

        internal static readonly List<Action> frameHandlers = new List<Action>();

        public static IObservable<long> EveryUpdate()
        {
            return new AnonymousObservable<long>(observer =>
            {
                long frame = 0;
                Action handler = () =>
                {
                    try
                    {
                        observer.OnNext(frame++);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                };
                Engine.FrameUpdated += handler;
                frameHandlers.Add(handler);
                return new Disposable(() =>
                {
                    Engine.FrameUpdated -= handler;
                    frameHandlers.Remove(handler);
                });
            });
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return new AnonymousObservable<T>(observer => source.Subscribe(new AnonymousObserver<T>(x =>
            {
                if (predicate(x))
                    observer.OnNext(x);
            })));
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new Observable.AnonymousObserver<T>(onNext));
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
