// Stand-in for the updater Media\AutoUpdater.exe, which the start-with-Windows shortcut runs.
// It checks for no update: it starts 3DMeetingBar.exe from the folder above its own, with that
// folder as the working directory (where the program keeps MeetingBarData.s3db).
using System.Diagnostics;
using System.IO;

namespace AutoUpdater
{
    internal static class Program
    {
        private static void Main()
        {
            string mediaFolder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            string appFolder = Path.GetDirectoryName(mediaFolder);
            var startInfo = new ProcessStartInfo(Path.Combine(appFolder, "3DMeetingBar.exe"));
            startInfo.WorkingDirectory = appFolder;
            Process.Start(startInfo);
        }
    }
}
