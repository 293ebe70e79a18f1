/*
 * Serves as a view-model base that reports MvvmValidation results through INotifyDataErrorInfo.
 * Derived classes add rules to Validator, and an adapter turns the results into per-property
 * errors. Each change to a property's errors also raises PropertyChanged for that property.
 */
using MvvmValidation;
using Prism.Mvvm;
using System;
using System.Collections;
using System.ComponentModel;

namespace BelteTix.NIR.ModuleHome
{
    public class ValidatableViewModelBase : BindableBase, INotifyDataErrorInfo
    {
        protected ValidationHelper Validator { get; private set; }
        private NotifyDataErrorInfoAdapter NotifyDataErrorInfoAdapter { get; set; }

        protected ValidatableViewModelBase()
        {
            this.Validator = new ValidationHelper();
            this.NotifyDataErrorInfoAdapter = new NotifyDataErrorInfoAdapter(this.Validator);
            // This subscription lets OnErrorsChanged re-raise PropertyChanged so bindings read the
            // property again.
            this.NotifyDataErrorInfoAdapter.ErrorsChanged += OnErrorsChanged;
        }

        public IEnumerable GetErrors(String propertyName)
        {
            return this.NotifyDataErrorInfoAdapter.GetErrors(propertyName);
        }

        public Boolean HasErrors => this.NotifyDataErrorInfoAdapter.HasErrors;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
        {
            // Handlers are passed on to the adapter's event, not stored in this class.
            add => this.NotifyDataErrorInfoAdapter.ErrorsChanged += value;
            remove => this.NotifyDataErrorInfoAdapter.ErrorsChanged -= value;
        }

        private void OnErrorsChanged(Object sender, DataErrorsChangedEventArgs e)
        {
            this.RaisePropertyChanged(e.PropertyName);
        }
    }
}
