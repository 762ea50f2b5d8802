/*
 * Plain data holder; Time defaults to DateTime.MinValue and strings to null.
 */
namespace DalroTo.BriteLio.Powershell.Models
{
    using System;

    public class PPLastID
    {
        public bool IsPresent;
        public string UserID;
        public string Reader;
        public DateTime Time;
    }
}
