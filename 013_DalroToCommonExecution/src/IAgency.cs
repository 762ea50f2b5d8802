using System;

namespace DalroTo.Common.Execution
{
    /// <summary>
    /// Base interface for all runner which needs to register other mediators.
    /// </summary>
    /// <typeparam name="TParticipant">The type of items which can be registered with an agency</typeparam>
    public interface IAgency<in TParticipant>
    {
        /// <summary>
        /// Accepts any number of participants in one call, including none.
        /// </summary>
        void Register(params TParticipant[] participant);
    }


    /// <summary>
    /// Interface which represents the application as a whole.
    /// <para/>
    /// The application consist of a plug-in structure. Collect all plugged services for further use.
    /// </summary>
    public interface IApp : System.Collections.Generic.IEnumerable<IPlugin>
    {
        /// <summary>
        /// Plug a service with into the application using explicit registration
        /// </summary>
        /// <param name="plugin">the actual plugin which extends this app</param>
        void Add(IPlugin plugin);

        /// <summary>
        /// Require a service from the resolver.
        /// Will fail if there is no service registered for the specific type
        /// </summary>
        /// <typeparam name="TService">the service type which is needed</typeparam>
        /// <param name="optional">if optional, the return value may be null</param>
        /// <returns>the service which was searched in the resolver</returns>
        TService Require<TService>(bool optional = false);

        /// <summary>
        /// Required to plugin config helps and other extensions
        /// </summary>
        /// <typeparam name="TService">the service type which is needed</typeparam>
        /// <param name="optional">if optional, the return value may be empty</param>
        /// <returns>all services which were registered for specific the type</returns>
        System.Collections.Generic.IEnumerable<TService> RequireAll<TService>(bool optional = false);
    }

    /// <summary>
    /// Whole-application run entry point; Run returns an int result.
    /// </summary>
    public interface IAppRun
    {
        int Run();

        /// <summary>
        /// Requests cancellation of a run in progress.
        /// </summary>
        void Cancel();
    }


    /// <summary>
    /// Holds command-line arguments not yet consumed; the setter lets each consumer hand on what it
    /// left.
    /// </summary>
    public interface IArgsTracker
    {
        string[] RemainingArgs { get; set; }
    }


    /// <summary>
    /// Interface to load assemblies by name.
    /// </summary>
    public interface IAssemblyLoader
    {
        /// <summary>
        /// Loads an assembly by the given name.
        /// </summary>
        System.Reflection.Assembly Load(string asmname);
    }


    /// <summary>
    /// Runs a configuration step; InterceptConfigure can replace this default behaviour.
    /// </summary>
    public interface IConfigurable
    {
        void Configure();
    }

    /// <summary>
    /// Provides zero or more instances for a requested service type.
    /// </summary>
    public interface IFactoryService
    {
        /// <summary>
        /// May yield an empty sequence when the type is not supplied.
        /// </summary>
        System.Collections.Generic.IEnumerable<object> Provide(Type serviceType);
    }

    /// <summary>
    /// Writes help text to the given writer; InterceptHelp can replace this default behaviour.
    /// </summary>
    public interface IHelpWriter
    {
        void WriteHelp(System.IO.TextWriter wrt);
    }


    /// <summary>
    /// Interface to describe a service which is plugged into an IApp.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// Plug the service into the app
        /// </summary>
        /// <param name="app">the host app</param>
        void Extend(IApp app);
    }

    /// <summary>
    /// A true return from any method here skips the default behaviour; call lets the interceptor
    /// run that behaviour itself.
    /// </summary>
    public interface IRunInterceptor
    {
        /// <summary>
        /// Interface for points to intercept the execution when running the application.
        /// <para/>
        /// If the method returns true, the default behaviour will not be executed.
        /// </summary>
        /// <param name="runners">the actuallz running mediators</param>
        /// <param name="call">the delegate call</param>
        /// <returns>if the call should be intercepted</returns>
        bool InterceptStart(IRunner[] runners, Func<IRunner[], bool> call);

        /// <summary>
        /// Interface for points to intercept the execution when configuring the application.
        /// <para/>
        /// If the method returns true, the default behaviour will not be executed.
        /// </summary>
        /// <param name="runners">the actuallz running mediators</param>
        /// <param name="call">the delegate call</param>
        /// <returns>if the call should be intercepted</returns>
        bool InterceptConfigure(IConfigurable[] runners, Func<IConfigurable[], bool> call);

        /// <summary>
        /// Interface for points to intercept the execution when requesting help for the application.
        /// <para/>
        /// If the method returns true, the default behaviour will not be executed.
        /// </summary>
        /// <param name="runners">the actuallz running mediators</param>
        /// <param name="call">the delegate call</param>
        /// <returns>if the call should be intercepted</returns>
        bool InterceptHelp(IHelpWriter[] runners, Func<IHelpWriter[], bool> call);

        /// <summary>
        /// Interface for points to intercept the execution when cancelling the application.
        /// <para/>
        /// If the method returns true, the default behaviour will not be executed.
        /// </summary>
        /// <param name="runners">the actuallz running mediators</param>
        /// <param name="call">the delegate call</param>
        /// <returns>if the call should be intercepted</returns>
        bool InterceptCancel(IRunner[] runners, Func<IRunner[], bool> call);
    }

    /// <summary>
    /// Interface to describe a runner which needs full time control.
    /// </summary>
    public interface IRunner
    {
        /// <summary>
        /// Interface to point out, that a service is planed to be running in the near future.<para/>
        /// If this runner is not ran directly after inquire is finished, you'll experience problems at runtime.<para/>
        /// This method will only be called once.
        /// </summary>
        /// <returns><c>true</c> if calling IRunner.Run is safe, <c>false</c> else</returns>
        bool Start();

        /// <summary>
        /// Interface to describe a cleanup method for this runner.<para/>
        /// This method will only be called once.
        /// </summary>
        /// <param name="inTime">the shared timespan for a clean shutdown</param>
        /// <returns>true iff clean shutdown succeeded within the timespan</returns>
        bool Finish(TimeSpan inTime);

        /// <summary>
        /// Interface to cancel a mediator.<para/>
        /// This method will only be called once.
        /// </summary>
        bool Cancel();
    }

    /// <summary>
    /// Creates an instance of the given implementation type, returned as TExpected.
    /// </summary>
    public interface ITypeActivator
    {
        /// <summary>
        /// Pass the concrete type to build; TExpected is the type the caller needs back.
        /// </summary>
        TExpected Activate<TExpected>(Type implementationtype);
    }

    /// <summary>
    /// Resolves a type from a string name.
    /// </summary>
    public interface ITypeResolver
    {
        /// <summary>
        /// Maps a type name to a Type.
        /// </summary>
        Type Resolve(string typename);
    }
}
