/*
 * Creates a new container on each call that holds the app as a singleton and resolves any other
 * type to the first instance the app returns for it, or null if it returns none.
 */
using System.Linq;
using SimpleInjector;

namespace DalroTo.Common.Execution.IOC
{
	public class SimpleInjectorCompositor : ICompositor
	{ 
		private IApp _app;

		public SimpleInjectorCompositor(IApp app)
		{
			_app = app;
		}

		public IContainer Create()
		{
			var inner = new Container();
			var container = new SimpleInjectorContainer(inner);

			container.RegisterSingleton(_app);
			container.RegisterResolver(t => _app.RequireAll(t).FirstOrDefault());

			return container;
		}
	}
}
