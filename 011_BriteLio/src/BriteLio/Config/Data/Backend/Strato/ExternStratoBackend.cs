/*
 * Writes a Stratodesk configuration file at settings.StratoPath from a StratoConfig rendered by
 * StratoFile. The cached load and save path does no file I/O: GetData yields null and SetData does
 * nothing, so the file changes only through WriteStratodeskConf.
 */
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Config.File.Writer;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Strato;

namespace BriteLio.Config.Data.Backend.Strato;

public class ExternStratoBackend :
    FileDataBackendBase<StratoConfig>,
    IExternStratoBackend
{
    private readonly IHost _host;
    private readonly ISettings _settings;

    public ExternStratoBackend(ILogService logService, IFileSystem fs, IHost host,
        INetworkDataManager network, IMaintenanceDataManager maintenance, ISettings settings) : base(logService, fs,
        settings.StratoPath)
    {
        this._host = host;
        this._settings = settings;
    }

    protected override StratoConfig? GetData()
    {
        return null;
    }

    protected override void SetData(StratoConfig? data)
    {
    }

    public void WriteStratodeskConf(StratoConfig data)
    {
        var content = new StratoFile(data, this._settings).Write();
        // Line endings are normalized to LF before the text is written under the path lock.
        SetFileText(content.Replace("\r\n", "\n"));
    }
        
    public void Restart(StratoConfig config)
    {
        _fs.DeleteIfExists("/tmp/serial");
    }
}
