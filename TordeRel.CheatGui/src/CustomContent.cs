using System.Reflection;

namespace TordeRel.CheatGui {
    internal class CustomContent {
        public readonly MethodInfo methodInfo;

        internal static CustomContent TryConstruct(MethodInfo method, UnityEngine.GameObject gameObject) {
            object[] customContentAttributes = method.GetCustomAttributes(typeof(CheatGuiCustomContent), true);

            if (customContentAttributes.Length == 0)
                return null;

            var isCallable = customContentAttributes[0] is CheatGuiCustomContent;

            // Custom content is drawn only for objects active in the hierarchy; there is no option
            // to turn this off.
            if (!gameObject.activeInHierarchy)
                isCallable = false;

            ParameterInfo[] parameters = method.GetParameters();

            // Arguments can either be just a cursor or a cursor and a boolean flag that tells us if the GameObject is active in hirarchy
            if (parameters.Length != 1 || parameters[0].ParameterType != typeof(Cursor)) {
                if (parameters.Length != 2 || parameters[0].ParameterType != typeof(Cursor) ||
                    parameters[1].ParameterType != typeof(bool))
                    isCallable = false;
            }

            // Return type has to be Cursor.
            if (method.ReturnType != typeof(Cursor))
                isCallable = false;


            if (isCallable)
                return new CustomContent(method);
            return null;
        }


        private CustomContent(MethodInfo methodInfo) {
            this.methodInfo = methodInfo;
        }
    }
}
