/*
 * Gives PowerShell cmdlets an abstract base whose begin, process and end stages are written as
 * async methods. The sealed synchronous PowerShell overrides each hand the matching async virtual
 * to AsyncPump.Run, so subclasses override only the async versions. The constructor initializes
 * the sessions, loads the connector cache, creates a cancellation source and hooks assembly
 * resolution so that Newtonsoft.Json is loaded from the cmdlet assembly's own folder.
 * AssemblyDetails pairs a name with an extension to form the file name that is loaded.
 */
using System;
using System.Linq;
using System.Management.Automation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BriteLio.Powershell.Properties;
using DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway;

namespace DalroTo.BriteLio.Powershell.Cmdlet
{
    public abstract class AsyncPsCmdletBase : PSCmdlet, IDisposable, IAsyncPsCmdletBase
    {
        protected const string NounPrefix = "MibeZa";
        protected bool Verbose;
        protected CancellationTokenSource TokenSource { get; set; }

        /// <summary>
        /// Explicit interface members let code that holds only the interface reach PSCmdlet's
        /// protected output methods.
        /// </summary>
        void IAsyncPsCmdletBase.WriteDebug(string text) => base.WriteDebug(text);
        void IAsyncPsCmdletBase.WriteError(ErrorRecord errorRecord) => base.WriteError(errorRecord);
        void IAsyncPsCmdletBase.WriteObject(object obj) => base.WriteObject(obj);
        void IAsyncPsCmdletBase.WriteObject(object sendToPipeline, bool enumerateCollection) => base.WriteObject(sendToPipeline, enumerateCollection);
        void IAsyncPsCmdletBase.WriteProgress(ProgressRecord progressRecord) => base.WriteProgress(progressRecord);
        void IAsyncPsCmdletBase.WriteVerbose(string text) => base.WriteVerbose(text);
        void IAsyncPsCmdletBase.WriteWarning(string text) => base.WriteWarning(text);

        protected AsyncPsCmdletBase()
        {
            PowershellSession.Initialize(() => new PowershellSession());
            EzpSession.Initialize(() => new EzpSession {ClientId = Settings.Default.EzpClientId, ConnectorApi = Settings.Default.EzpConnectorApi});
            new EzpConnectorCache().Load();
            
            TokenSource = new CancellationTokenSource();
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
        }

        public void Dispose() => GC.SuppressFinalize(this);

        private Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // If GetDirectoryName returns null, the empty fallback makes the later Combine yield
            // the bare file name.
            var assemblyFolder = System.IO.Path.GetDirectoryName(Assembly.GetAssembly(GetType()).Location) ?? "";
            var assemblies = new[]
            {
                new AssemblyDetails("Newtonsoft.Json", "dll"),
            };

            // Keeps only the simple name before the first comma or space, so "Newtonsoft.Json,
            // Version=..." becomes "Newtonsoft.Json".
            var requestedAssemblyName = args.Name.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).First();
            // Names not in the list give null from FirstOrDefault, leaving that request unresolved
            // by this handler.
            return assemblies
                .Where(assemblyDetails => String.Equals(requestedAssemblyName, assemblyDetails.Name, System.StringComparison.InvariantCultureIgnoreCase))
                .Select(assemblyDetails => Assembly.LoadFrom(System.IO.Path.Combine(assemblyFolder, assemblyDetails.FileName))).FirstOrDefault();
        }

        protected virtual Task ProcessRecordAsync()
        {
            return CompletedTask;
        }

        protected virtual Task BeginProcessingAsync()
        {
            // Only checks whether the key is present, so -Verbose:$false also sets this to true.
            Verbose = MyInvocation.BoundParameters.ContainsKey("Verbose");
            return CompletedTask;
        }

        protected virtual Task EndProcessingAsync()
        {
            return CompletedTask;
        }

        protected sealed override void ProcessRecord() => AsyncPump.Run(async () => await ProcessRecordAsync());
        protected sealed override void BeginProcessing() => AsyncPump.Run(async () => await BeginProcessingAsync());
        protected sealed override void EndProcessing() => AsyncPump.Run(async () => await EndProcessingAsync());

        /// <summary>
        /// A shared, already finished task that the default virtual stages return.
        /// </summary>
        public static readonly Task CompletedTask = Task.FromResult(0);
    }
    
    public struct AssemblyDetails
    {
        public AssemblyDetails(string name, string ext)
        {
            Name = name;
            Ext = ext;
        }
        public string Name { get; }
        public string Ext { get; }

        /// <summary>
        /// For example, name "Newtonsoft.Json" with ext "dll" gives "Newtonsoft.Json.dll".
        /// </summary>
        public string FileName => Name + "." + Ext;
    }
}
