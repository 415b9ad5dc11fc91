using _3DMeetingBar.Utilities;
using System.Runtime.CompilerServices;
using System.Windows;
namespace _3DMeetingBar.Styles.CustomControl.MessageBox
{
    public enum MIVMessageBoxType
    {
        /// <summary>
        /// Explicit zero makes System the default value of this type.
        /// </summary>
        System=0,
        UIShell
    }
}
