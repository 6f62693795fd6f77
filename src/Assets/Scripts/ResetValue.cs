/*
 * Field attribute that holds one value string; at most one is allowed per field, and it is not
 * inherited.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
public class ResetValue : System.Attribute
{
	public string Value;
	public ResetValue(string value)
	{
		this.Value = value;
	}
}
