using System.Windows;

namespace _3DMeetingBar
{
    /// <summary>
    /// 程序入口, 启动窗口为 MainWindow
    /// </summary>
    public partial class App : Application
    {
    }
}
