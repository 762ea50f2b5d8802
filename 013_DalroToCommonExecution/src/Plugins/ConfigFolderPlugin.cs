/*
 * On Init, registers a -c/--config option whose callback adds a FolderConfigSource for each given
 * folder to the app's config-source agency; Require throws unless both services are available.
 */
using DalroTo.Common.Config;

namespace DalroTo.Common.Execution.Plugins
{
    public class ConfigFolderPlugin : Plugin
    {
        protected override void Init(IApp app)
        {
            base.Init(app);

            var sourced = app.Require<IAgency<IConfigSource>>(false);
            var option = new ArgumentOption(this, false, "c", "config", $"the config folder paths, folders are stacked. default: {FolderConfigSource.Default}",
                (string folder) => sourced.Register(new FolderConfigSource(folder))
            );

            app.Require<IAgency<ArgumentOption>>(false).Register(option);
        }
    }
}
