/*
 * Shows and hides a wait animation. The constructor takes the "waiting" storyboard from the
 * control's resources. Start runs it on the image and makes the control visible; Stop pauses it
 * and collapses the control. Both are queued on the control's dispatcher, so callers on other
 * threads can use them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace _3DMeetingBar.UI.UserControls.Views.Nornal
{
    /// <summary>
    /// LoadingUc.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingUc : UserControl {
        private bool isLoading {
            get;
            set;
        }
        private Storyboard story;
        public LoadingUc()
        {
            InitializeComponent();
            this.story = this.Resources["waiting"] as Storyboard;
            this.isLoading = false;
        }


        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
        }
        public void Start() {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The second argument makes the storyboard controllable, which the Pause call in
                // Stop needs in order to act on it.
                story.Begin(image, true);
                this.isLoading = true;
                this.Visibility = Visibility.Visible;
            }));
        }
        public void Stop() {
            this.Dispatcher.BeginInvoke(new Action(() => {
                // The flag keeps Stop from pausing a storyboard that was never begun.
                if (this.isLoading) {
                    story.Pause(image);
                    this.isLoading = false;
                }
                this.Visibility = Visibility.Collapsed;
            }));

        }
    }
}
