using Xunit;

namespace Retimed.Tests
{
	[CollectionDefinition("Engine", DisableParallelization = true)]
	public class EngineCollection
	{
	}
}
