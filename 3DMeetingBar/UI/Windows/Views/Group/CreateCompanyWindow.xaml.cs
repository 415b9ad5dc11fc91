/*
 * Window that takes a company name, sends a create-company request to the server, reports the
 * outcome in a message box and closes only on success.
 */
using System.Windows;
using _3DMeetingBar.DBHelper;
using _3DMeetingBar.Services.Entities.Common;
using _3DMeetingBar.Services.Functions;
using _3DMeetingBar.Styles.CustomControl;
using _3DMeetingBar.Styles.CustomControl.MessageBox;
using MessageBox = _3DMeetingBar.Styles.CustomControl.MessageBox.MessageBox;

namespace _3DMeetingBar.UI.Windows.Views.Group
{
    /// <summary>
    /// CreateCompanyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateCompanyWindow
    {
        public CreateCompanyWindow()
        {
            InitializeComponent();
        }

        #region Event

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Empty or whitespace-only names are rejected here, before any request is sent.
            if (string.IsNullOrWhiteSpace(CompanyNameTextBox.Text))
            {
                MessageBox.Show("请输入公司名称。", "提示");
                return;
            }
            // The text goes out as typed, with no trimming.
            RestRequest<string> call = GroupFunc.Instance.CreateCompany(CompanyNameTextBox.Text);
            // A null result is reported to the user as a lost server connection.
            if (call == null)
            {
                MessageBox.Show("与服务器失去连接。", "提示");
            }
            else if (call.Head.Code == 200)
            {
                MessageBox.Show("创建成功。", "提示");
                // Only a 200 head code closes the window.
                Close();
            }
            else
            {
                // Any other head code is turned into a message by the error helper, and the window
                // stays open so the user can retry.
                MessageBox.Show(Common_Return_ErrorHelper.GetErrorMessage(call.Head), "提示");
            }
        }
        #endregion
    }
}
