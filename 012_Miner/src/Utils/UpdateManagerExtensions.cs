/*
 * Shortcut helpers for the app's own executable. Squirrel's CreateShortcutForThisExe names the
 * running entry assembly, which is wrong when Selbera is started by another host (the admin
 * setup or the updater), so these name Selbera.exe itself.
 */
using Squirrel;

namespace Miner.Utils
{
    public static class UpdateManagerExtensions
    {
        const string ExeName = "Selbera.exe";
        const ShortcutLocation Locations = ShortcutLocation.StartMenu | ShortcutLocation.Desktop;

        /// <param name="updateOnly">Only rewrite shortcuts that already exist.</param>
        public static void CreateShortcutForThisExeFixed(this UpdateManager mgr, bool updateOnly = false)
        {
            mgr.CreateShortcutsForExecutable(ExeName, Locations, updateOnly);
        }

        public static void RemoveShortcutForThisExeFixed(this UpdateManager mgr)
        {
            mgr.RemoveShortcutsForExecutable(ExeName, Locations);
        }
    }
}
