namespace BriteLio.Config.Data.Backend.PersonalPrinting
{
    /// <summary>
    /// pcscd is a prerequisite to run all personal printing servers
    /// </summary>
    public interface IExternPcscdBackend
    {
        /// <summary>
        /// Must be running before any personal printing server starts, since they all need pcscd.
        /// </summary>
        void Start();
        void Stop();
        void Restart();
    }


}
