/*
 * Startup object: the container injects the main window, and Run shows it without blocking, since
 * Window.Show returns at once.
 */
using DalroTo.LorriVel.View;

namespace DalroTo.LorriVel.Infrastructure
{
    public interface IShell
    {
        void Run();
    }

    public class Shell : IShell
    {
        private readonly MainWindow window;
        
        public Shell(MainWindow window)
        {
            this.window = window;
        }
        
        public void Run()
        {
            window.Show();
        }
    }
}
