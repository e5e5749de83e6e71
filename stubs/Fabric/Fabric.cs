// Stand-in for the crash-reporting SDK's start-up call.
namespace Fabric.Runtime
{
    /// <summary>Crash reporting (does nothing here).</summary>
    public static class Fabric
    {
        public static void Initialize()
        {
        }
    }
}
