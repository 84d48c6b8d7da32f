using System;

/// <summary>
/// Applies to fields only; stores the name of the controlling source field and whether to hide it.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ConditionalHideAttribute : Attribute
{
    public string ConditionalSourceField;
    public bool HideInInspector;

    public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector)
    {
        ConditionalSourceField = conditionalSourceField;
        HideInInspector = hideInInspector;
    }
}
