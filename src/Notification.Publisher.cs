using System;
using System.Collections.Generic;

namespace Notification {
    /// <summary>
    /// The game's topic bus: Publish calls, at once and in order of registration, every handler
    /// registered for the topic with the topic and the data.
    /// </summary>
    public class Publisher {
        private static Publisher sInstance;

        public static Publisher Instance {
            get {
                if (sInstance == null) {
                    sInstance = new Publisher();
                }
                return sInstance;
            }
        }

        private Dictionary<string, List<Action<string, object>>> mHandlers = new Dictionary<string, List<Action<string, object>>>();

        public void Register(string topic, Action<string, object> handler) {
            List<Action<string, object>> handlers;
            if (!this.mHandlers.TryGetValue(topic, out handlers)) {
                handlers = new List<Action<string, object>>();
                this.mHandlers[topic] = handlers;
            }
            handlers.Add(handler);
        }

        public void Unregister(string topic, Action<string, object> handler) {
            List<Action<string, object>> handlers;
            if (this.mHandlers.TryGetValue(topic, out handlers)) {
                handlers.Remove(handler);
            }
        }

        public void Publish(string topic, object data) {
            List<Action<string, object>> handlers;
            if (this.mHandlers.TryGetValue(topic, out handlers)) {
                // A copy, so a handler may register or unregister.
                foreach (Action<string, object> handler in handlers.ToArray()) {
                    handler(topic, data);
                }
            }
        }
    }
}
