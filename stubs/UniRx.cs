// Stand-in for UniRx (UniRx, UniRx.Triggers): reactive properties, the operators the scripts use,
// AddTo, ObserveEveryValueChanged and the trigger observables, on top of System.Reactive.
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    // Gives its current value on subscribe, then a notice on each change.
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        [SerializeField] T value;
        readonly Subject<T> changes = new Subject<T>();

        public T Value
        {
            get => value;
            set
            {
                if (Equals(this.value, value)) return;
                this.value = value;
                changes.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return changes.Subscribe(observer);
        }
    }

    [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { }
    [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { }

    public static class Observable
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            System.Reactive.Linq.Observable.Where(source, predicate);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            ObservableExtensions.Subscribe(source, onNext);

        // Disposed when the component's object is destroyed.
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            ObservableTrigger.Of(component.gameObject).onDestroy.Add(disposable);
            return disposable;
        }

        // Polled each frame while the source lives; gives the value now and each change.
        public static IObservable<R> ObserveEveryValueChanged<T, R>(this T source, Func<T, R> property) where T : class =>
            MainThreadDispatcher.EveryUpdate.StartWith(Unit.Default).TakeWhile(_ => !source.Equals(null))
                .Select(_ => property(source)).DistinctUntilChanged();
    }

    public class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;
        readonly Subject<Unit> update = new Subject<Unit>();

        void Update() => update.OnNext(Unit.Default);

        internal static IObservable<Unit> EveryUpdate =>
            (instance == null ? instance = new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>() : instance).update;
    }
}

namespace UniRx.Triggers
{
    public class ObservableTrigger : MonoBehaviour
    {
        internal readonly Subject<Collider> triggerEnter = new Subject<Collider>();
        internal readonly Subject<Unit> enable = new Subject<Unit>(), disable = new Subject<Unit>();
        internal readonly CompositeDisposable onDestroy = new CompositeDisposable();

        void OnTriggerEnter(Collider other) => triggerEnter.OnNext(other);
        void OnEnable() => enable.OnNext(Unit.Default);
        void OnDisable() => disable.OnNext(Unit.Default);
        void OnDestroy() => onDestroy.Dispose();

        internal static ObservableTrigger Of(GameObject g) => g.GetComponent<ObservableTrigger>() ?? g.AddComponent<ObservableTrigger>();
    }

    public static class ObservableTriggerExtensions
    {
        public static IObservable<Collider> OnTriggerEnterAsObservable(this GameObject gameObject) => ObservableTrigger.Of(gameObject).triggerEnter;
        public static IObservable<Unit> OnEnableAsObservable(this GameObject gameObject) => ObservableTrigger.Of(gameObject).enable;
        public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject) => ObservableTrigger.Of(gameObject).disable;
    }
}
