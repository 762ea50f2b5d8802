using System;
using System.Windows;
using Castle.Windsor;
using DalroTo.LorriVel.Infrastructure;

namespace DalroTo.LorriVel
{
    /// <summary>
    /// Starts the finder: the container is built from the installers and the shell shows the main
    /// window; the view models resolve their parts from Container.
    /// </summary>
    public class App : Application
    {
        public static IWindsorContainer Container { get; private set; }

        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Container = new WindsorContainer().Install(new Installers());
            Container.Resolve<IShell>().Run();
        }
    }
}
