/*
 * Marker attribute for fields that carries no data; a field may carry it more than once, and
 * subclasses do not inherit it.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
public class NonReset : System.Attribute
{
	public NonReset()
	{
	}
}
