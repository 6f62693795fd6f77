/*
 * Holds compile-time identifiers for one custom controller definition: its source id, name, type
 * GUID and the index of its single axis, all nested under CustomController.CustomController0.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using Rewired;
using Rewired.Data;
using Rewired.Data.Mapping;

public static class CustomController
{
	public static class CustomController0
	{
		public const int sourceId = 0;
		public const string name = "CustomController0";
		public static readonly System.Guid typeGuid = new System.Guid("00000000-0000-0000-0000-000000000000");

		public static class Axis
		{
			public const int Axis0 = 0;
		}
	}
}
