// Stand-in for the NeonPlay framework, written from the game's calls: only the members the game
// uses, plus the two buttons that the start presses for the player.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NeonPlay
{
    /// <summary>
    /// Marks a type whose debug output may be logged; it has no members.
    /// </summary>
    public interface IDebugLogType
    {
    }

    /// <summary>
    /// Creates each manager once and keeps it. Notifications from managed behaviours go to the
    /// managers kept here, so a manager that was never acquired receives nothing.
    /// </summary>
    public static class Initialiser
    {
        private static readonly Dictionary<Type, object> managers = new Dictionary<Type, object>();

        public static T AcquireManager<T>() where T : new()
        {
            if (!managers.TryGetValue(typeof(T), out object manager))
            {
                manager = new T();
                managers.Add(typeof(T), manager);
            }

            return (T)manager;
        }

        internal static void Notify(object notification)
        {
            foreach (object manager in managers.Values)
            {
                if (manager is INotificationReceiver receiver)
                {
                    receiver.Receive(notification);
                }
            }
        }
    }

    /// <summary>
    /// A kept manager that acts on notifications it knows and ignores the rest.
    /// </summary>
    internal interface INotificationReceiver
    {
        void Receive(object notification);
    }

    /// <summary>
    /// There is no device, so a vibration is only logged, e.g. "vibrate Heavy".
    /// </summary>
    public static class HapticFeedback
    {
        public enum ImpactStyle
        {
            Heavy
        }

        public static void ImpactVibrate(ImpactStyle style)
        {
            Engine.Log("vibrate " + style);
        }
    }

    namespace AssetManagement
    {
        public class AssetManager
        {
            /// <summary>
            /// A handle that asset loads are grouped under; the stand-in loads nothing.
            /// </summary>
            public interface IHandle
            {
            }
        }
    }

    public class SceneManager
    {
        public interface IScene
        {
            /// <summary>
            /// The scene's root objects only, not their children.
            /// </summary>
            IReadOnlyList<GameObject> RootGameObjectList { get; }
        }
    }
}
