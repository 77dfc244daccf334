/*
 * Marks a field or property for display in the cheat GUI. The constructor defaults make it
 * read-only, shown on inactive objects and shown when inherited. DisplayableField and
 * DisplayableProperty check the last two flags.
 */
using System;

namespace TordeRel.CheatGui {
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CheatGuiDisplayable : Attribute {
        public bool isInheritable;
        public bool isCallableOnInactiveGameObject;
        public bool isWritable;


        public CheatGuiDisplayable(bool isWritable = false, bool isCallableOnInactiveGameObject = true,
            bool isInheritable = true) {
            this.isCallableOnInactiveGameObject = isCallableOnInactiveGameObject;
            this.isInheritable = isInheritable;
            this.isWritable = isWritable;
        }
    }
}
