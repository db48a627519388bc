/*
 * Stand-in for the phone's XNA framework namespace. The app only imports
 * Microsoft.Xna.Framework (for nothing it calls), so this minimal type exists just so that
 * `using Microsoft.Xna.Framework;` compiles.
 */

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Minimal type: on the phone this pumps XNA framework events; here there is nothing to pump.
    /// </summary>
    public static class FrameworkDispatcher
    {
        public static void Update()
        {
        }
    }
}
