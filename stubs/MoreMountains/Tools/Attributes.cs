// Stand-in for the MoreMountains Tools inspector attributes (MMReadOnly, MMCondition, MMInformation,
// MMInspectorButton, MMHiddenProperties): markers that only keep their arguments.
using System;
using UnityEngine;

namespace MoreMountains.Tools
{
    [AttributeUsage(AttributeTargets.Field)]
    public class MMReadOnlyAttribute : PropertyAttribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class MMConditionAttribute : PropertyAttribute
    {
        public string ConditionBoolean;
        public bool Hidden;
        public MMConditionAttribute(string conditionBoolean, bool hideInInspector = false)
        {
            ConditionBoolean = conditionBoolean;
            Hidden = hideInInspector;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MMInformationAttribute : PropertyAttribute
    {
        public enum InformationType { Error, Info, None, Warning }
        public string Message;
        public InformationType Type;
        public bool MessageAfterProperty;
        public MMInformationAttribute(string message, InformationType type, bool messageAfterProperty)
        {
            Message = message;
            Type = type;
            MessageAfterProperty = messageAfterProperty;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MMInspectorButtonAttribute : PropertyAttribute
    {
        public readonly string MethodName;
        public MMInspectorButtonAttribute(string methodName) { MethodName = methodName; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MMHiddenPropertiesAttribute : PropertyAttribute
    {
        public string[] PropertiesNames;
        public MMHiddenPropertiesAttribute(params string[] propertiesNames) { PropertiesNames = propertiesNames; }
    }
}
