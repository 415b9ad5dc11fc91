/*
 * Lists two kinds of message box, with System as value 0.
 */
namespace _3DMeetingBar.Styles.CustomControl.MessageBox
{
    public enum MIVMessageBoxType
    {
        System=0,
        UIShell
    }
}
