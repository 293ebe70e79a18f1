// Stand-in for MvvmValidation (NotifyDataErrorInfoAdapter), written from this project's callers.
using System;
using System.Collections;
using System.ComponentModel;

namespace MvvmValidation
{
    /// <summary>
    /// Reports a <see cref="ValidationHelper"/>'s errors through INotifyDataErrorInfo, raising
    /// ErrorsChanged (with this adapter as sender) after a target's errors change.
    /// </summary>
    public class NotifyDataErrorInfoAdapter : INotifyDataErrorInfo
    {
        private readonly ValidationHelper _validator;

        public NotifyDataErrorInfoAdapter(ValidationHelper validator)
        {
            _validator = validator;
            _validator.TargetErrorsChanged += target => ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(target));
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => _validator.HasErrors;

        public IEnumerable GetErrors(string propertyName) => _validator.GetErrors(propertyName);
    }
}
