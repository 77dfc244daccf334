/*
 * Marks a method as invokable from the cheat GUI. By default it stays callable on inactive objects
 * and when inherited, and InvokableMethod.TryConstruct checks both flags.
 */
using System;
using UnityEngine;


namespace TordeRel.CheatGui {
    [AttributeUsage(AttributeTargets.Method)]
    public class CheatGuiInvokable : Attribute {
        public bool isInheritable;
        public bool isCallableOnInactiveGameObject;

        public CheatGuiInvokable(bool isCallableOnInactiveGameObject = true, bool isInheritable = true) {
            this.isCallableOnInactiveGameObject = isCallableOnInactiveGameObject;
            this.isInheritable = isInheritable;
        }
    }
}
