using System.Windows;
using System.Windows.Controls;

namespace DalroTo.LorriVel.View.Pages
{
    /// <summary>
    /// The device list with the discovery options; it binds to the main view model's DeviceList.
    /// </summary>
    public partial class DevicePage : UserControl
    {
        public DevicePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows this page in the main window.
        /// </summary>
        public void Switch()
        {
            ((MainWindow)Application.Current.MainWindow).PageHost.Content = this;
        }
    }
}
