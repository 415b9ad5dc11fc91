/*
 * Holds one camera's display name and device moniker string; ToString returns only the name, which
 * stays null until set.
 */
namespace _3DMeetingBar.UI.Windows.Models.Common
{
    /// <summary>
    /// 摄像头(设备名称与设备标识)
    /// </summary>
    public class CameraItem
    {
        public string Name { get; set; }

        public string MonikerString { get; set; }

        /// <summary>
        /// 列表中显示设备名称
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
