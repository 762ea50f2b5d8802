/*
 * Signs out of ezeep and blanks the stored ezeep credentials in the service configuration. Execute
 * first deletes the connector when asked, then signs out, waiting on each synchronously and
 * swallowing their exceptions, and only then runs the base execution that applies Change. Change
 * empties the pairing code, both tokens, connector ID, readable name and Tpuid.
 */
using System.Threading;
using System.Threading.Tasks;
using BriteLio.Config.Data.Commands;
using BriteLio.Config.Data.Manager;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Service;

namespace BriteLio.Config.Data.Commands.Ezeep;

public class EzeepSignOutCommand : ManagerCommandBase<ServiceConfig, ServiceConfig>
{
    private readonly bool _delete;
    private readonly IEzeepManager _ezeepManager;

    /// <summary>
    /// Input is null because Change only edits the stored data.
    /// </summary>
    public EzeepSignOutCommand(IServiceDataManager manager, IEzeepManager ezeepManager, bool delete) : base(manager, null, true, TimeSpan.FromSeconds(10))
    {
        _ezeepManager = ezeepManager;
        _delete = delete;
    }

    public override void Execute(CancellationToken ct)
    {
        if (_delete)
        {
            // Runs before sign-out; the cancellation token is not passed to either remote call.
            TryDeleteConnector().Wait();
        }

        TrySignOut().Wait();

        base.Execute(ct);
    }

    protected override void Change(IDataManagerAction<ServiceConfig> action)
    {
        action.Data.EzeepConfig.PairingCode = "";
        action.Data.EzeepConfig.AccessToken = "";
        action.Data.EzeepConfig.RefreshToken = "";
        action.Data.EzeepConfig.ConnectorId = "";
        action.Data.EzeepConfig.ConReadableName = "";
        action.Data.EzeepConfig.Tpuid = "";
    }

    protected async Task TryDeleteConnector()
    {
        try
        {
            await _ezeepManager.DeleteConnector();
        }
        catch
        {
            // logout should not fail just because the tpu is no longer avaiable
        }
    }

    protected async Task TrySignOut()
    {
        try
        {
            await _ezeepManager.SignOut();
        }
        catch
        {
            // logout should not fail just because the tpu is no longer avaiable
        }
    }
}
