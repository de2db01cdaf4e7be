using System;

/// <summary>
/// Label shown for a field in the behaviour tree and skill editors.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EditorNameAttribute : Attribute
{
    public readonly string name;

    public EditorNameAttribute(string name)
    {
        this.name = name;
    }
}
