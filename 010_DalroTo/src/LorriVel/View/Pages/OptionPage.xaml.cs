using System.Windows;
using System.Windows.Controls;

namespace DalroTo.LorriVel.View.Pages
{
    /// <summary>
    /// The local network interfaces discovery is sent from; it binds to the main view model's
    /// NetIfaceList.
    /// </summary>
    public partial class OptionPage : UserControl
    {
        public OptionPage()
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
