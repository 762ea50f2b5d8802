/*
 * One network interface row, with editable address, description, name and active flag over a
 * NetIfaceConfiguration model.
 */
using System;
using System.Net.NetworkInformation;
using DalroTo.LorriVel.Model;

namespace DalroTo.LorriVel.ViewModel.Interfaces
{
    public interface INetIfaceItemViewModel
    {
        String Address { get; set; }
        String Desc { get; set; }
        String Name { get; set; }
        Boolean Active { get; set; }
        NetIfaceConfiguration Model { get; }
    }
}
