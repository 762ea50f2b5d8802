/*
 * Reports personal printing activity as a flag and the last identity string.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting
{
    public class PPActivity : ModelBase
    {
        public bool IsActive { get; set; }

        public string LastIdentity { get; set; }
    }
}
