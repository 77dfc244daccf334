/*
 * Holds the editable text for one method parameter and converts it to the parameter's type on each
 * read of argument.
 */
using System;
using System.Reflection;
using UnityEngine.Internal;

namespace TordeRel.CheatGui {
    internal class InvokableMethodArgument {
        public readonly Type argumentType;
        public readonly string argumentName;
        public string argumentString;

        private ParameterInfo parameterInfo;

        /// <summary>
        /// Example: an int parameter without a default starts as "0" and reads back as 0.
        /// </summary>
        public object argument {
            get { return StringObjectConverter.ConvertString(argumentString, this.argumentType); }
        }

        public InvokableMethodArgument(ParameterInfo parameterInfo) {
            argumentType = parameterInfo.ParameterType;
            argumentName = parameterInfo.Name;

            // A DefaultValueAttribute supplies the starting text; otherwise StringObjectConverter
            // picks a placeholder based on the type.
            object[] attributes = parameterInfo.GetCustomAttributes(typeof(DefaultValueAttribute), true);
            if (attributes.Length != 0)
                this.argumentString = ((DefaultValueAttribute) attributes[0]).Value
                                      .ToString();
            else
                this.argumentString = StringObjectConverter.GetDefaultString(this.argumentType);
        }
    }
}
