using Xunit;

namespace Tests
{
    /// <summary>
    /// The rule tests run the scripts in this process, which keep static state (singletons, static
    /// events, ResManager's dictionaries), so they never run in parallel with each other.
    /// </summary>
    [CollectionDefinition("InProcess", DisableParallelization = true)]
    public class InProcessCollection
    {
    }
}
