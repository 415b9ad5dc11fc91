// Stand-in for IWshRuntimeLibrary, the COM interop assembly of the Windows Script Host.
// Save() creates the shortcut through the Windows shell (WScript.Shell) and throws where there is none.
using System;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        int WindowStyle { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        public object CreateShortcut(string PathLink)
        {
            // Properties start empty here even for an existing shortcut, whose saved values
            // WScript.Shell would load.
            return new WshShortcut(PathLink);
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        public WshShortcut(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; private set; }
        public string TargetPath { get; set; }
        public string WorkingDirectory { get; set; }
        public string Description { get; set; }
        public string IconLocation { get; set; }
        public int WindowStyle { get; set; }

        public void Save()
        {
            Type shellType = Type.GetTypeFromProgID("WScript.Shell");
            if (shellType == null)
            {
                throw new PlatformNotSupportedException("WScript.Shell is not available.");
            }
            dynamic shell = Activator.CreateInstance(shellType);
            dynamic link = shell.CreateShortcut(FullName);
            link.TargetPath = TargetPath;
            link.WorkingDirectory = WorkingDirectory;
            link.Description = Description ?? string.Empty;
            link.IconLocation = IconLocation;
            link.WindowStyle = WindowStyle;
            link.Save();
        }
    }
}
