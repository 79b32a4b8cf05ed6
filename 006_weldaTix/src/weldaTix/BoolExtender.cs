using Chromium;

namespace weldaTix
{
    internal static class BoolExtender
    {
        /// <summary>
        /// Converts the boolean value to the appropriate CfxState value
        /// </summary>
        public static CfxState ToCfxState(this bool value)
        {
            return value ? CfxState.Enabled : CfxState.Disabled;
        }
    }
}
