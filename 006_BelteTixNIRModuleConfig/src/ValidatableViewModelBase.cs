/*
 * Base view model that exposes MvvmValidation rules to WPF bindings through INotifyDataErrorInfo.
 * Error lookup and the ErrorsChanged event are handed to an adapter wrapped around its own
 * validator.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MvvmValidation;
using Prism.Mvvm;

namespace BelteTix.NIR.ModuleConfig
{
	public class ValidatableViewModelBase : BindableBase, INotifyDataErrorInfo
	{
		/// <summary>
		/// Derived view models add their rules to this helper, and the adapter reports the results.
		/// </summary>
		public ValidationHelper Validator { get; private set; }
		private NotifyDataErrorInfoAdapter NotifyDataErrorInfoAdapter { get; set; }

		protected ValidatableViewModelBase()
		{
			Validator = new ValidationHelper();
			NotifyDataErrorInfoAdapter = new NotifyDataErrorInfoAdapter(Validator);

			// Raises PropertyChanged for each property whose errors change, so that bindings read
			// it again.
			NotifyDataErrorInfoAdapter.ErrorsChanged += OnErrorsChanged;
		}

		public System.Collections.IEnumerable GetErrors(string propertyName)
		{
			return NotifyDataErrorInfoAdapter.GetErrors(propertyName);
		}

		public bool HasErrors
		{
			get { return NotifyDataErrorInfoAdapter.HasErrors; }
		}

		public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
		{
			add { NotifyDataErrorInfoAdapter.ErrorsChanged += value; }
			remove { NotifyDataErrorInfoAdapter.ErrorsChanged -= value; }
		}

		private void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e)
		{
			RaisePropertyChanged(e.PropertyName);
		}
	}
}
