/*
 * Points RETIMED_DATA at a per-process temp folder unless it is already set, and defines the
 * Engine collection, which xUnit runs without parallelization.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

namespace Retimed.Tests
{
	static class TestDataFolder
	{
		[ModuleInitializer]
		internal static void Init()
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("RETIMED_DATA")))
				Environment.SetEnvironmentVariable("RETIMED_DATA", Path.Combine(Path.GetTempPath(), "retimed-tests-" + Environment.ProcessId));
		}
	}

	[CollectionDefinition("Engine", DisableParallelization = true)]
	public class EngineCollection
	{
	}
}
