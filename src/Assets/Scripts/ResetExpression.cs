/*
 * Field attribute that carries an expression string; a field may carry several, and subclasses do
 * not inherit it.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
public class ResetExpression : System.Attribute
{
	public string Expression;
	public ResetExpression(string expression)
	{
		this.Expression = expression;
	}
}
