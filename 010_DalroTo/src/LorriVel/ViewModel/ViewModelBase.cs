using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using DalroTo.LorriVel.Extensions;
using DalroTo.LorriVel.ViewModel.Interfaces;

namespace DalroTo.LorriVel.ViewModel
{
    /// <summary>
    /// Change notification and validation for the view models. SetValueOnModel validates the whole
    /// model after each change, so a rule that spans fields shows on every field it names. Errors
    /// are kept by member name regardless of case, so a model's TimeOut reaches a view model's
    /// Timeout.
    /// </summary>
    public abstract class ViewModelBase : IViewModelBase, INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => errors.Count > 0;

        public bool HasNoErrors => !HasErrors;

        /// <summary>
        /// A null or empty name gives the errors that name no member.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            return errors.TryGetValue(propertyName ?? string.Empty, out var list) ? list : Enumerable.Empty<string>();
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void SetValueOnModel<TModel>(TModel model, Action<TModel> setValue, [CallerMemberName] string propertyName = null)
        {
            setValue(model);

            var results = new List<ValidationResult>();
            Validator.TryValidateObject(model, new ValidationContext(model), results, true);
            var previous = errors;
            errors = results
                .SelectMany(r => r.MemberNames.DefaultIfEmpty(string.Empty).Select(m => new { Member = m, r.ErrorMessage }))
                .GroupBy(e => e.Member, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.Select(e => e.ErrorMessage).ToList(), StringComparer.OrdinalIgnoreCase);

            foreach (var name in previous.Keys.Union(errors.Keys, StringComparer.OrdinalIgnoreCase).Union(new[] { propertyName }, StringComparer.OrdinalIgnoreCase))
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(name));
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Adds the sample items only inside a XAML designer.
        /// </summary>
        public void GenerateDesignData()
        {
            if (WpfExtensions.IsInDesignMode())
                GenerateDesignDataIntern();
        }

        protected virtual void GenerateDesignDataIntern()
        {
        }
    }
}
