// Stands in for the Unity engine: finds and calls the message methods (Awake, Start, Update, ...) of a script.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Messages
    {
        static readonly ConcurrentDictionary<(Type, string), MethodInfo> cache = new ConcurrentDictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static MethodInfo Find(Type type, string name)
        {
            return cache.GetOrAdd((type, name), key =>
            {
                for (var t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var m = t.GetMethods(Flags | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == key.Item2 && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                    if (m != null) return m;
                }
                return null;
            });
        }

        internal static bool Has(MonoBehaviour target, string name) { return Find(target.GetType(), name) != null; }

        // Calls the message; an exception from game code propagates (unwrapped) to the caller.
        internal static object Call(MonoBehaviour target, string name, object arg)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            var args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // Calls the message the way the frame loop does: an exception is recorded and logged, and the loop goes on.
        internal static object Send(MonoBehaviour target, string name, object arg = null)
        {
            try { return Call(target, name, arg); }
            catch (Exception e) { Player.Report(e); return null; }
        }
    }
}
