// Stand-in for MonoMod.RuntimeDetour, which can't be had here; Harmony does the detour for real.
// While applied, every call of the method runs the delegate with the original and the instance.
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
        private static readonly Harmony harmony = new Harmony("MonoMod.RuntimeDetour");
        private static readonly Dictionary<MethodBase, Hook> applied = new Dictionary<MethodBase, Hook>();
        private const BindingFlags NonPublic = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        private readonly MethodBase method;
        private readonly Delegate to, orig;
        private bool callingOriginal;

        /// <summary>
        /// Unlike MonoMod, whose Hook applies itself on construction by default, this stub patches
        /// nothing until Apply is called, and it handles only methods that take no arguments
        /// besides the instance.
        /// </summary>
        public Hook(MethodBase from, Delegate to)
        {
            method = from;
            this.to = to;
            orig = Delegate.CreateDelegate(to.Method.GetParameters()[0].ParameterType, this, typeof(Hook).GetMethod(nameof(CallOriginal), NonPublic).MakeGenericMethod(from.DeclaringType));
        }

        public void Apply()
        {
            applied[method] = this;
            harmony.Patch(method, new HarmonyMethod(typeof(Hook).GetMethod(nameof(Prefix), NonPublic)));
        }

        public void Undo()
        {
            harmony.Unpatch(method, HarmonyPatchType.Prefix, harmony.Id);
            applied.Remove(method);
        }

        private void CallOriginal<T>(T self)
        {
            callingOriginal = true;
            method.Invoke(self, null);
        }

        private static bool Prefix(MethodBase __originalMethod, object __instance)
        {
            var hook = applied[__originalMethod];
            if (hook.callingOriginal)
            {
                hook.callingOriginal = false;
                return true;
            }
            hook.to.DynamicInvoke(hook.orig, __instance);
            return false;
        }
    }
}
