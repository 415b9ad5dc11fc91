/*
 * Lets the user pick one camera from Vm.CameraSource. Init fills the list and preselects the first
 * row, clicking an entry sets Vm.SelectedCamera, and OK saves the choice through the view model
 * and sets DialogResult for whoever called ShowDialog.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using _3DMeetingBar.UI.Windows.Models.Common;
using _3DMeetingBar.UI.Windows.ViewModels.Common;

namespace _3DMeetingBar.UI.Windows.Views.Common
{
    /// <summary>
    /// CameraSelectedWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CameraSelectedWindow : Window
    {
        internal CameraSelectedWindowVm Vm { get; set; }

        public CameraSelectedWindow()
        {
            InitializeComponent();
            Vm = new CameraSelectedWindowVm();
            DataContext = Vm;
        }

        /// <summary>
        /// With nothing selected, OK falls back to the first camera and saves it; with no cameras it
        /// returns false.
        /// </summary>
        private void OK_OnClick(object sender, RoutedEventArgs e)
        {
            
                if (Vm.SelectedCamera != null)
                {
                    DialogResult = true;
                    Vm.SaveCamera();
                }
                else
                {
                    if (Vm.CameraSource.Count() > 0)
                    {
                        Vm.SelectedCamera = Vm.CameraSource[0];
                        Vm.SaveCamera();
                        DialogResult = true;
                    }
                    else
                        DialogResult = false;
                }
                Close();


        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Each entry's Border carries its CameraItem in Tag.
        /// </summary>
        private void SelectedCamera_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Vm.SelectedCamera = (sender as Border).Tag as CameraItem;
        }

        /// <summary>
        /// Returns false when SetCamera fails, so the caller can skip showing the dialog; indexing
        /// [0] relies on SetCamera leaving at least one camera whenever it returns true.
        /// </summary>
        internal bool Init()
        {
            if ( Vm.SetCamera())
            {
                
                    CameraListView.SelectedItem = Vm.CameraSource[0];
                
                return true;
            }
            return false;
        }
    }
}
