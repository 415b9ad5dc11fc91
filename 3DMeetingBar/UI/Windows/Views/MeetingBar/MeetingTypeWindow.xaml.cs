/*
 * Dialog asking whether a meeting is public or private, with private preselected. After it closes,
 * MeetingType is true for public and false for private, and it stays null when cancelled;
 * DialogResult tells which button was used.
 */
using System.Windows;

namespace _3DMeetingBar.UI.Windows.Views.MeetingBar
{
    /// <summary>
    /// MeetingTypeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingTypeWindow
    {
        internal bool? MeetingType;

        public MeetingTypeWindow()
        {
            this.InitializeComponent();
            this.PrivateRadioButton.IsChecked = true;
            this.MeetingType = null;
        }

        private void NextButton_OnClick(object sender, RoutedEventArgs e)
        {
            // If neither radio button is checked, MeetingType keeps its null value even though
            // DialogResult becomes true.
            if (this.PublicRadioButton.IsChecked == true)
            {
                this.MeetingType = true;
            }
            else if (this.PrivateRadioButton.IsChecked == true)
            {
                this.MeetingType = false;
            }
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
