using System.Windows.Input;

namespace _3DMeetingBar.Utilities
{
    internal static class KeyUtility
    {
        /// <summary>
        /// WPF 按键转 3D 引擎的键码(Windows 虚拟键码, 按下与抬起相同; 大小写由引擎的 OnCharacter 得到)
        /// </summary>
        public static int ChangeKeyCode(Key key, ModifierKeys modifiers, bool capsLockOn)
        {
            return KeyInterop.VirtualKeyFromKey(key);
        }
    }
}
