/*
 * Response that lists the supported commands as Type objects together with the server's system
 * type. Commands starts as an empty collection.
 */
using System;
using System.Collections.ObjectModel;

namespace DalroTo.PersonalPrinting.Protocol.Models.Responses {
    public class CapabilitiesResponse : ServerResponse {
        public Collection<Type> Commands { get; set; }
        public String SystemType { get; set; }

        public CapabilitiesResponse()
            : base() {
                this.Commands = new Collection<Type>();
        }
    }
}
