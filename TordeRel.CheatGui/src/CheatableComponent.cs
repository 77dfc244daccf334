/*
 * Reflects over one component's runtime type and sorts the members marked for the cheat GUI into
 * four lists: invokable methods, custom-content methods, displayable fields and displayable
 * properties. Each member goes to its own TryConstruct. That method decides, from the member's
 * attribute, whether the member is inherited and the GameObject's activeInHierarchy, whether the
 * member qualifies. Because the result depends on the active state at scan time, the finder
 * rebuilds it when that state changes. A component with nothing qualifying yields null instead of
 * an empty object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TordeRel.WinRT;
using UnityEngine;

namespace TordeRel.CheatGui {
    internal class CheatableComponent {
        public readonly List<DisplayableField> fields;
        public readonly List<DisplayableProperty> properties;
        public readonly List<InvokableMethod> methods;
        public readonly List<CustomContent> customContents;
        public readonly Type type;
        public readonly Component component;
        public float cachedBottom;
        public float cachedMaxPropertyWidth;


        internal static CheatableComponent TryConstruct(Component component, GameObject gameObject) {
            Type type = component
                .GetType();

            List<InvokableMethod> methods = new List<InvokableMethod>();
            List<DisplayableField> fields = new List<DisplayableField>();
            List<DisplayableProperty> properties = new List<DisplayableProperty>();
            List<CustomContent> customContents = new List<CustomContent>();

            // Non-public and static members are included. Without FlattenHierarchy, reflection
            // still leaves out private members and static members declared in base classes.
            BindingFlags bindingFlags = (BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static |
                                         BindingFlags.NonPublic);
            MethodInfo[] methodInfos = type
                .GetMethods(bindingFlags);
            foreach (MethodInfo methodInfo in methodInfos) {
                // isInherited is true when a base class declares the member. The filters reject
                // such a member only when its attribute's isInheritable is false.
                bool isInherited = type != methodInfo.DeclaringType;
                InvokableMethod invokableMethod = InvokableMethod.TryConstruct(methodInfo, isInherited, gameObject);
                if (invokableMethod != null)
                    methods.Add(invokableMethod);
                else {
                    // Custom content is tried only after InvokableMethod.TryConstruct returns
                    // null, so a method never ends up in both lists.
                    CustomContent customContent = CustomContent.TryConstruct(methodInfo, gameObject);
                    if (customContent != null)
                        customContents.Add(customContent);
                }
            }

            FieldInfo[] fieldInfos = type
                .GetFields(bindingFlags);
            foreach (FieldInfo fieldInfo in fieldInfos) {
                bool isInherited = type != fieldInfo.DeclaringType;
                DisplayableField displayableField = DisplayableField.TryConstruct(fieldInfo, isInherited, gameObject);
                if (displayableField != null)
                    fields.Add(displayableField);
            }

            PropertyInfo[] propertyInfos = type
                .GetProperties(bindingFlags);
            foreach (PropertyInfo propertyInfo in propertyInfos) {
                bool isInherited = type != propertyInfo.DeclaringType;
                DisplayableProperty displayableProperty = DisplayableProperty.TryConstruct(propertyInfo, isInherited,
                    gameObject);
                if (displayableProperty != null)
                    properties.Add(displayableProperty);
            }


            // Returning null lets CheatableGameObject skip components that have no qualifying
            // members.
            if (methods.Count > 0 || fields.Count > 0 || properties.Count > 0 || customContents.Count > 0)
                return new CheatableComponent(fields, properties, methods, customContents, type, component);
            return null;
        }

        private CheatableComponent(List<DisplayableField> fields, List<DisplayableProperty> properties,
            List<InvokableMethod> methods, List<CustomContent> customContents, Type type,
            Component component) {
            this.component = component;
            this.fields = fields;
            this.properties = properties;
            this.methods = methods;
            this.customContents = customContents;
            this.type = type;
        }
    }
}
