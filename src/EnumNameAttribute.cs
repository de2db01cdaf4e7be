/*
 * Unity property attribute that stores one name string, given at construction.
 */
using UnityEngine;

public class EnumNameAttribute : PropertyAttribute
{
    public string name;

    public EnumNameAttribute(string name)
    {
        this.name = name;
    }
}
