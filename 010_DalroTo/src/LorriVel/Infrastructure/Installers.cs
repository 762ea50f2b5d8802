/*
 * Castle Windsor installer that maps the application's interfaces to their implementations. View
 * models, the discovery manager, the shell and the main window are transient, so each resolution
 * builds a new instance. The configuration provider, its JSON backend and both end point
 * collection creators keep Windsor's default singleton lifestyle and are shared.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using DalroTo.LorriVel.Backend;
using DalroTo.BriteLio.Config.Data.Backend;
using DalroTo.LorriVel.Discovery.Manager;
using DalroTo.LorriVel.Model;
using DalroTo.LorriVel.Model.Interfaces;
using DalroTo.LorriVel.View;
using DalroTo.LorriVel.ViewModel;
using DalroTo.LorriVel.ViewModel.Interfaces;

namespace DalroTo.LorriVel.Infrastructure
{
    public class Installers : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // Register returns the container, so this chain adds every component before Install
            // returns. Because the backend is a singleton, all consumers share one instance and
            // one semaphore. MainWindow is registered as its own concrete type so that it can be
            // injected into Shell.
            container.Register(Component.For<INetIfaceConfigurationProvider>().ImplementedBy<NetIfaceConfigurationProvider>())
                     .Register(Component.For<IDataBackend<NetIfaceConfigurationWrapper>>().ImplementedBy<NetIfaceConfigurationBackend>())
                     .Register(Component.For<IMainViewModel>().ImplementedBy<MainViewModel>().LifestyleTransient())
                     .Register(Component.For<INetIfaceListViewModel>().ImplementedBy<NetIfaceListViewModel>().LifestyleTransient())
                     .Register(Component.For<INetIfaceItemViewModel>().ImplementedBy<NetIfaceItemViewModel>().LifestyleTransient())
                     .Register(Component.For<IDiscoveryViewModel>().ImplementedBy<DiscoveryViewModel>().LifestyleTransient())
                     .Register(Component.For<IDeviceListViewModel>().ImplementedBy<DeviceListViewModel>().LifestyleTransient())
                     .Register(Component.For<IDeviceItemViewModel>().ImplementedBy<DeviceItemViewModel>().LifestyleTransient())
                     .Register(Component.For<IDiscoveryManager>().ImplementedBy<DiscoveryManager>().LifestyleTransient())
                     .Register(Component.For<ILocalEndPointCollectionCreator>().ImplementedBy<LocalEndPointEnumerationCreator>())
                     .Register(Component.For<IRemoteEndPointCollectionCreator>().ImplementedBy<RemoteEndPointEnumerationCreator>())
                     .Register(Component.For<IShell>().ImplementedBy<Shell>().LifestyleTransient())
                     .Register(Component.For<MainWindow>().LifestyleTransient());
        }
    }
}
