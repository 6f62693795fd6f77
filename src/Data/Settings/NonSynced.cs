/*
 * Empty marker attribute for fields or classes, used here on local fields.
 */
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Class)]
public class NonSynced : Attribute
{
}
