/*
 * Response that lists component file versions; the collection starts empty and cannot be replaced
 * from outside.
 */
using System.Collections.ObjectModel;
using DalroTo.PersonalPrinting.Protocol.Models.Structures;

namespace DalroTo.PersonalPrinting.Protocol.Models.Responses {
    public class VersionResponse : ServerResponse {
        public Collection<FileVersion> ComponentVersions { get; private set; }

        public VersionResponse()
            : base() {
                ComponentVersions = new Collection<FileVersion>();
        }
    }
}
