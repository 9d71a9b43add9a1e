/*
 * Unity property attribute that holds a Type and exposes only that type's name.
 */
using System;
using UnityEngine;

public class PrefabListPropertyAttribute : PropertyAttribute
{
    private Type type;

    public PrefabListPropertyAttribute(Type type)
    {
        this.type = type;
    }

    public string GetScriptName()
    {
        return type.Name;
    }
}
