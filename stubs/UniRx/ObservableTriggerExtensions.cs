// Part of the UniRx build: the trigger extension methods for the triggers this build keeps (Update,
// Destroy, Enable). UniRx's own ObservableTriggerExtensions files also cover physics, particle and UI
// triggers that the engine stand-in has no types for, so they are left out and these take their place.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<Unit>();
            return GetOrAdd<ObservableUpdateTrigger>(gameObject).UpdateAsObservable();
        }

        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            return component == null ? Observable.Empty<Unit>() : component.gameObject.UpdateAsObservable();
        }

        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Return(Unit.Default);
            return GetOrAdd<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();
        }

        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            return component == null ? Observable.Return(Unit.Default) : component.gameObject.OnDestroyAsObservable();
        }

        public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<Unit>();
            return GetOrAdd<ObservableEnableTrigger>(gameObject).OnDisableAsObservable();
        }

        public static IObservable<Unit> OnDisableAsObservable(this Component component)
        {
            return component == null ? Observable.Empty<Unit>() : component.gameObject.OnDisableAsObservable();
        }

        static T GetOrAdd<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }
    }
}
