/*
 * An attribute for classes that carries one read-only string, set by its constructor.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class NameAttribute : Attribute
{
    public readonly string nameString;

    public NameAttribute(string nameString)
    {
        this.nameString = nameString;
    }
}
