/*
 * Data holder with a Link and a Code string and no logic.
 */
namespace BriteLio.Transport.Models.Fennovio
{
    class Fennovio : ModelBase
    {
        public string Link { get; set; }
        
        public string Code { get; set; }
    }
}
