/*
 * Builds the prompt window in code: a wrapping text block above a right-aligned row of buttons
 * chosen from the MessageBoxButton value. Each button stores its own MessageBoxResult in Result
 * and closes the window. Closing the window any other way leaves Result at its initial Cancel.
 */
using System.Windows;
using System.Windows.Controls;

namespace _3DMeetingBar.Styles.CustomControl.MessageBox
{
    /// <summary>
    /// MessageBox 使用的模态提示窗口：标题、内容和所要的按钮。
    /// </summary>
    internal class MessageBoxWindow : Window
    {
        /// <summary>
        /// 所点按钮的结果；直接关闭窗口为 Cancel。
        /// </summary>
        public MessageBoxResult Result { get; private set; } = MessageBoxResult.Cancel;

        public MessageBoxWindow(string text, string caption, MessageBoxButton button)
        {
            // A null caption gives an empty title. The window sizes itself to the text (at most
            // 360 wide) and the buttons, with a minimum width of 240.
            Title = caption ?? string.Empty;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            MinWidth = 240;

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    AddButton(buttons, "确定", MessageBoxResult.OK);
                    AddButton(buttons, "取消", MessageBoxResult.Cancel);
                    break;
                case MessageBoxButton.YesNo:
                    AddButton(buttons, "是", MessageBoxResult.Yes);
                    AddButton(buttons, "否", MessageBoxResult.No);
                    break;
                case MessageBoxButton.YesNoCancel:
                    AddButton(buttons, "是", MessageBoxResult.Yes);
                    AddButton(buttons, "否", MessageBoxResult.No);
                    AddButton(buttons, "取消", MessageBoxResult.Cancel);
                    break;
                // MessageBoxButton.OK and any value not listed above both get a single OK button.
                default:
                    AddButton(buttons, "确定", MessageBoxResult.OK);
                    break;
            }

            StackPanel panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock { Text = text ?? string.Empty, TextWrapping = TextWrapping.Wrap, MaxWidth = 360, Margin = new Thickness(0, 0, 0, 16) });
            panel.Children.Add(buttons);
            Content = panel;
        }

        /// <summary>
        /// The first button added becomes IsDefault, so Enter triggers OK or Yes. Only a button
        /// whose result is Cancel gets IsCancel, so the YesNo layout has no cancel button. The
        /// click handler captures this call's result, so each button reports its own value.
        /// </summary>
        private void AddButton(StackPanel buttons, string label, MessageBoxResult result)
        {
            Button b = new Button { Content = label, MinWidth = 72, Margin = new Thickness(8, 0, 0, 0) };
            b.IsDefault = buttons.Children.Count == 0;
            b.IsCancel = result == MessageBoxResult.Cancel;
            b.Click += (s, e) =>
            {
                Result = result;
                Close();
            };
            buttons.Children.Add(b);
        }
    }
}
