/*
 * Holds one property marked with CheatGuiDisplayable, its attribute and declared type, and strings
 * for the value last read and a value to write. TryConstruct applies the same inheritance and
 * active-state filter as DisplayableField.
 */
using System;
using System.Reflection;

namespace TordeRel.CheatGui {
    internal class DisplayableProperty {
        public readonly PropertyInfo property;
        public readonly CheatGuiDisplayable attribute;
        public readonly Type type;
        public string returnValueOfLastCall;
        public string writeValue;

        internal static DisplayableProperty TryConstruct(PropertyInfo property, bool isInherited, UnityEngine.GameObject gameObject) {
            object[] displayableAttributes = property.GetCustomAttributes(typeof(CheatGuiDisplayable), true);

            // A property without the attribute returns null, so the caller skips it.
            if (displayableAttributes.Length == 0)
                return null;

            CheatGuiDisplayable displayableAttribute = displayableAttributes[0] as CheatGuiDisplayable;

            // Inheritance and Active Hirarchy Filter
            bool isCheatable = true;
            // Example: an inherited property whose attribute has isInheritable false is dropped
            // even on an active object. A directly declared property on an inactive object is
            // dropped only if isCallableOnInactiveGameObject is false.
            if (isInherited && displayableAttribute.isInheritable == false)
                isCheatable = false;
            else if (!gameObject.activeInHierarchy && displayableAttribute.isCallableOnInactiveGameObject == false)
                isCheatable = false;


            if (isCheatable)
                return new DisplayableProperty(property, displayableAttribute, property.PropertyType);
            return null;
        }

        private DisplayableProperty(PropertyInfo property, CheatGuiDisplayable attribute, Type type) {
            this.property = property;
            this.attribute = attribute;
            this.type = type;
            // Only the last-read string starts empty; writeValue is left null.
            this.returnValueOfLastCall = "";
        }
        
        public bool hasReturnType {
            get { return type != typeof(void); }
        }
    }
}
