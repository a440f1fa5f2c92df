using Xunit;

namespace IxdeNor.Tests
{
    /// <summary>Tests that use the one stand-in phone (static state) run one at a time.</summary>
    [CollectionDefinition("Phone", DisableParallelization = true)]
    public class PhoneCollection
    {
    }
}
