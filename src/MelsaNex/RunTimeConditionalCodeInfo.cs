/*
 * Holds a static flag that any code can read but only this assembly can set.
 */
namespace MelsaNex
{
    public static class RunTimeConditionalCodeInfo
    {
        /// <summary>
        /// Static, so each AppDomain keeps its own value.
        /// </summary>
        public static bool NewUx { get; internal set; }
    }
}
