// Stand-in for the EditorAttributes inspector package: the attribute classes the scripts use, and Void. The
// player's `button` command does what an inspector button does: it calls the method that ButtonField names.
using System;

namespace EditorAttributes
{
    [Serializable]
    public struct Void { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ButtonFieldAttribute : Attribute
    {
        public string FunctionName { get; }

        public ButtonFieldAttribute(string functionName, string buttonLabel = "", float height = 18f, int fontSize = 0)
        {
            FunctionName = functionName;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ShowFieldAttribute : Attribute { public ShowFieldAttribute(string conditionName, object enumValue) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideFieldAttribute : Attribute { public HideFieldAttribute(string conditionName) { } }
}
