/*
 * Declares the members of INotifyDataErrorInfo and INotifyPropertyChanged, plus HasNoErrors,
 * without deriving from those interfaces. It also defines the Identify delegate, which takes a MAC
 * string.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace DalroTo.Selrolia.Finder.ViewModel.Interfaces
{
    public interface IViewModelBase
    {
        bool HasErrors { get; }
        bool HasNoErrors { get; }

        event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        IEnumerable GetErrors(string propertyName);
        event PropertyChangedEventHandler PropertyChanged;
    }

    public delegate void Identify(string mac);
}
