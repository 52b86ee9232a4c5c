// Stand-in for MonoMod's hook manager, which cannot be had here. It cannot patch code, so a
// stand-in game method that can be hooked runs its body through Wrap (only Language.LoadStrings).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        private static readonly Dictionary<MethodBase, List<Delegate>> hooks = new Dictionary<MethodBase, List<Delegate>>();

        /// <summary>Each later call of the method runs the hook with the original as its first argument.</summary>
        public static void Add(MethodBase method, Delegate hookDelegate)
        {
            if (!hooks.TryGetValue(method, out List<Delegate> methodHooks))
                hooks[method] = methodHooks = new List<Delegate>();
            methodHooks.Add(hookDelegate);
        }

        /// <summary>The original body of an instance method without arguments, inside its hooks; the last added is outermost.</summary>
        internal static Action<T> Wrap<T>(MethodBase method, Action<T> orig)
        {
            if (hooks.TryGetValue(method, out List<Delegate> methodHooks))
            {
                foreach (Delegate hook in methodHooks)
                {
                    Action<T> inner = orig;
                    orig = self => hook.DynamicInvoke(inner, self);
                }
            }
            return orig;
        }
    }
}
