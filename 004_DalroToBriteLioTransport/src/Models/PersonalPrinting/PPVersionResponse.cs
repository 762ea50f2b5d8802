/*
 * Carries a list of PPVersion entries. The list starts empty, so Versions is not null on a new
 * instance.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting
{
    public class PPVersionResponse : ModelBase
    {
        public IEnumerable<PPVersion> Versions = new List<PPVersion>();
    }
}
