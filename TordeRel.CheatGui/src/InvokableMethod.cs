/*
 * Describes one method marked with CheatGuiInvokable: its MethodInfo, attribute, one
 * InvokableMethodArgument per parameter, the return type and a string for the last call's result.
 * TryConstruct returns null for unmarked methods and for ones the inheritance or active-state
 * filter rejects. The Arguments property turns the parameters' edited strings into typed objects
 * in parameter order, ready for MethodInfo.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Internal;

namespace TordeRel.CheatGui {
    internal class InvokableMethod {
        public readonly MethodInfo methodInfo;
        public readonly CheatGuiInvokable attribute;
        public readonly List<InvokableMethodArgument> arguments;
        public readonly Type returnType;
        public string returnValueOfLastCall;

        /// <summary>
        /// A new array is built on each read, converting every argument string again through
        /// StringObjectConverter. A string that fails to parse makes this getter throw.
        /// </summary>
        public object[] Arguments {
            get {
                object[] result = new object[arguments.Count];
                int index = 0;
                foreach (var argument in arguments) {
                    result[index] = argument.argument;
                    ++index;
                }

                return result;
            }
        }

        internal static InvokableMethod TryConstruct(MethodInfo method, bool isInherited, UnityEngine.GameObject gameObject) {
            object[] invokableAttributes = method.GetCustomAttributes(typeof(CheatGuiInvokable), true);

            if (invokableAttributes.Length == 0)
                return null;

            CheatGuiInvokable invokableAttribute = invokableAttributes[0] as CheatGuiInvokable;

            // Inheritance and Active Hirarchy Filter
            bool isCheatable = true;
            // This is the same filter as for displayable members. An inherited method needs
            // isInheritable, and on an inactive GameObject a method needs
            // isCallableOnInactiveGameObject.
            if (isInherited && invokableAttribute.isInheritable == false)
                isCheatable = false;
            else if (!gameObject.activeInHierarchy && invokableAttribute.isCallableOnInactiveGameObject == false)
                isCheatable = false;


            if (isCheatable) {
                List<InvokableMethodArgument> invokableMethodArguments =
                    new List<InvokableMethodArgument>();
                // GetParameters returns parameters in declaration order, which keeps the arguments
                // list aligned with what Invoke expects.
                ParameterInfo[] parameters = method.GetParameters();
                foreach (ParameterInfo info in parameters)
                    invokableMethodArguments.Add(new InvokableMethodArgument(info));


                return new InvokableMethod(method, invokableAttribute, invokableMethodArguments,
                    method.ReturnType);
            }


            return null;
        }

        private InvokableMethod(MethodInfo methodInfo, CheatGuiInvokable attribute,
            List<InvokableMethodArgument> arguments, Type returnType) {
            this.methodInfo = methodInfo;
            this.attribute = attribute;
            this.arguments = arguments;
            this.returnType = returnType;
            this.returnValueOfLastCall = "";
        }

        /// <summary>
        /// False for void methods, which have no result to show.
        /// </summary>
        public bool hasReturnType {
            get { return returnType != typeof(void); }
        }
    }
}
