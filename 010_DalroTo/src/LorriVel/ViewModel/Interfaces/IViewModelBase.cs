/*
 * Common view model contract: property change notification and per-property validation errors,
 * where HasNoErrors is the negation of HasErrors.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace DalroTo.LorriVel.ViewModel.Interfaces
{
    public interface IViewModelBase
    {
        Boolean HasErrors { get; }
        Boolean HasNoErrors { get; }

        event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        IEnumerable GetErrors(string propertyName);
        event PropertyChangedEventHandler PropertyChanged;
    }
}
