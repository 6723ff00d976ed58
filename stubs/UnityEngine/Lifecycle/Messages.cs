// Stands in for the Unity engine: finds and calls the message methods (Awake, Start, Update, ...) of a script.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Messages
    {
        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // messages that Unity sends with an argument (the method may also take none)
        static readonly string[] withArgument = { "OnLevelWasLoaded", "OnApplicationPause", "OnApplicationFocus" };

        // The most derived method of that name taking no more than maxParameters parameters.
        static MethodInfo Find(Type type, string name, int maxParameters)
        {
            return cache.GetOrAdd((type, name, maxParameters), key =>
            {
                for (var t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var m = t.GetMethods(Flags)
                        .Where(x => x.Name == key.Item2 && x.GetParameters().Length <= key.Item3 && !x.IsGenericMethodDefinition)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                    if (m != null) return m;
                }
                return null;
            });
        }

        static int MaxParameters(string message) { return Array.IndexOf(withArgument, message) >= 0 ? 1 : 0; }

        internal static bool Has(MonoBehaviour target, string message) { return Find(target.GetType(), message, MaxParameters(message)) != null; }

        // Calls a method by name (StartCoroutine, Invoke); an exception from game code propagates, unwrapped.
        internal static object Call(MonoBehaviour target, string name, object arg)
        {
            return Invoke(target, Find(target.GetType(), name, 1), arg);
        }

        static object Invoke(MonoBehaviour target, MethodInfo m, object arg)
        {
            if (m == null) return null;
            var args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // Sends a message the way the frame loop does: an exception is recorded and logged, and the loop goes on.
        internal static object Send(MonoBehaviour target, string message, object arg = null)
        {
            try { return Invoke(target, Find(target.GetType(), message, MaxParameters(message)), arg); }
            catch (Exception e) { Player.Report(e); return null; }
        }
    }
}
