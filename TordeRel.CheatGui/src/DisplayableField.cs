/*
 * Wraps one field marked with CheatGuiDisplayable, together with its attribute and field type,
 * plus string slots for the last shown value and a value to write. TryConstruct decides whether
 * the field qualifies on its owning GameObject.
 */
using System;
using System.Reflection;

namespace TordeRel.CheatGui {
    internal class DisplayableField {
        public readonly FieldInfo field;
        public readonly CheatGuiDisplayable attribute;
        public readonly Type type;
        public string returnValueOfLastCall;
        public string writeValue;

        internal static DisplayableField TryConstruct(FieldInfo field, bool isInherited, UnityEngine.GameObject gameObject) {
            object[] displayableAttributes = field.GetCustomAttributes(typeof(CheatGuiDisplayable), true);

            if (displayableAttributes.Length == 0)
                return null;

            // AttributeUsage leaves AllowMultiple false, so there is at most one attribute and the
            // first entry is it.
            CheatGuiDisplayable displayableAttribute = displayableAttributes[0] as CheatGuiDisplayable;

            // Inheritance and Active Hirarchy Filter
            bool isCheatable = true;
            // Inheritance is checked first: an inherited non-inheritable field is rejected
            // whatever the active state. Otherwise an inactive GameObject rejects only fields
            // whose isCallableOnInactiveGameObject is false.
            if (isInherited && displayableAttribute.isInheritable == false)
                isCheatable = false;
            else if (!gameObject.activeInHierarchy && displayableAttribute.isCallableOnInactiveGameObject == false)
                isCheatable = false;


            if (isCheatable)
                return new DisplayableField(field, displayableAttribute, field.FieldType);
            return null;
        }

        private DisplayableField(FieldInfo field, CheatGuiDisplayable attribute, Type type) {
            this.field = field;
            this.attribute = attribute;
            this.type = type;
            // writeValue is left null here; only the displayed value starts as an empty string.
            this.returnValueOfLastCall = "";
        }
        
        public bool hasReturnType {
            get { return type != typeof(void); }
        }
    }
}
