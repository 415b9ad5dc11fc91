/*
 * Shows a confirm/cancel prompt and records in Mbr which button closed it: Yes for confirm, Cancel
 * for cancel. Mbr is reset to None whenever the window becomes visible, so a caller reads it after
 * the window closes.
 */
using System.Windows;
using _3DMeetingBar.Styles.CustomControl;

namespace _3DMeetingBar.UI.Windows.Views.Nornal
{
    /// <summary>
    /// Interaction logic for MessageHowWindow.xaml
    /// </summary>
    public partial class MessageHowWindow : WindowBase
    {
        /// <summary>
        /// None again at each show, until a button is clicked; closing the window any other way
        /// leaves it None.
        /// </summary>
        private MessageBoxResult mbr;
        public MessageBoxResult Mbr { get => mbr; set => mbr = value; }


        static MessageHowWindow m_Instance;
        internal static MessageHowWindow Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new MessageHowWindow();
                }

                return m_Instance;
            }
        }
        public MessageHowWindow()
        {
            InitializeComponent();
            // Runs only when visibility turns on, so the last answer stays readable after closing
            // until the next show.
            IsVisibleChanged += (s, e) => { if (IsVisible) Mbr = MessageBoxResult.None; };
        }

        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.Mbr = MessageBoxResult.Yes;
            Close();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.Mbr = MessageBoxResult.Cancel;
            Close();
        }

        internal bool Init()
        {
            // Makes the main window this window's owner; the method always returns true.
            Owner = MainWindow.Instance;
            return true;
        }
    }
}
