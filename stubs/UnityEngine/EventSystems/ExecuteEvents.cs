// Part of the engine stand-in: UnityEngine.EventSystems.ExecuteEvents, which finds handlers and calls them.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
    /// <summary>Sends an event to the components of an object (or of its nearest parent) that handle it.</summary>
    public static class ExecuteEvents {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } =
            (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } =
            (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } =
            (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } =
            (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } =
            (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } =
            (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));

        public static T ValidateEventData<T>(BaseEventData data) where T : class {
            T result = data as T;
            if (result == null) {
                throw new ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
            }
            return result;
        }

        /// <summary>
        /// Calls every active and enabled component of <paramref name="target"/> that implements T.
        /// As in Unity, an exception in a handler is logged and the others still run.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers) {
                try {
                    functor(handler, eventData);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary>Executes on the first object from <paramref name="root"/> upwards that handles T.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction)
            where T : IEventSystemHandler {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null) {
                Execute(handler, eventData, callbackFunction);
            }
            return handler;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler {
            return Handlers<T>(go).Count > 0;
        }

        /// <summary>The object itself or its nearest parent that has a handler for T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent) {
                if (CanHandleEvent<T>(t.gameObject)) {
                    return t.gameObject;
                }
            }
            return null;
        }

        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler {
            List<T> result = new List<T>();
            if (go == null || !go.activeInHierarchy) {
                return result;
            }
            foreach (Component c in go.GetComponents<Component>()) {
                Behaviour b = c as Behaviour;
                if (c is T handler && (b == null || b.isActiveAndEnabled)) {
                    result.Add(handler);
                }
            }
            return result;
        }
    }
}
