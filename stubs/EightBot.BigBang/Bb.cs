// Stand-in for EightBot.BigBang's Bb settings class, written from the callers.
namespace EightBot.BigBang
{
    public static class Bb
    {
        /// <summary>What library code passes to ConfigureAwait.</summary>
        public static bool ContinueOnCapturedContext { get; set; }
    }
}
