using System.Windows;
using DalroTo.LorriVel.ViewModel.Interfaces;

namespace DalroTo.LorriVel.View
{
    /// <summary>
    /// The finder's window: the current page in PageHost, the main view model's commands below it.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow(IMainViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
