/*
 * A filename with its version string.
 */
using System;

namespace DalroTo.PersonalPrinting.Protocol.Models.Structures
{
    public class FileVersion
    {
        public String Filename { get; set; }
        public String Version { get; set; }
    }
}
