/*
 * Model with a private nested data shape of three strings. GlobalErrorFile and TmpErroCode start
 * as empty strings, while Tokensstate starts null.
 */
namespace BriteLio.Transport.Models.Fennovio
{
    class FennovioProxyStatusConfig : ModelBase
    {
        public FennovioProxyStatusConfig()
        {
        }

        public void ReadProxyStati(string fennovio)
        {
        }

        private class FennovioData
        {
            public string GlobalErrorFile { get; set; } = string.Empty;

            public string TmpErroCode { get; set; } = string.Empty;

            public string Tokensstate { get; set; }
        }
    }
}
