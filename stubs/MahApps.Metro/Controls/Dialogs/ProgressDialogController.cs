// Stand-in for MahApps.Metro (MahApps.Metro.Controls.Dialogs.ProgressDialogController), written from this project's callers.
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Drives an open progress dialog from any thread: each call is passed to the dialog's
    /// dispatcher. Holds no WPF UI type, so view models using it load without PresentationFramework.
    /// </summary>
    public class ProgressDialogController
    {
        private readonly IProgressDialogView _view;
        private volatile bool _isCanceled;
        private double _minimum;
        private double _maximum = 1;

        /// <summary>
        /// Made by the dialog it drives. One made without a view (by reflection, in tests) only
        /// keeps its state.
        /// </summary>
        internal ProgressDialogController(IProgressDialogView view)
        {
            _view = view;
        }

        /// <summary>
        /// True once the user has asked to cancel; the dialog stays open until CloseAsync.
        /// </summary>
        public bool IsCanceled => _isCanceled;

        public double Minimum
        {
            get => _minimum;
            set
            {
                _minimum = value;
                OnView(view => view.SetRange(_minimum, _maximum));
            }
        }

        public double Maximum
        {
            get => _maximum;
            set
            {
                _maximum = value;
                OnView(view => view.SetRange(_minimum, _maximum));
            }
        }

        public void SetProgress(double value) => OnView(view => view.SetProgress(value));

        public void SetMessage(string message) => OnView(view => view.SetMessage(message));

        public void SetIndeterminate() => OnView(view => view.SetIndeterminate());

        public Task CloseAsync()
        {
            var closed = new TaskCompletionSource<bool>();
            if (_view == null) closed.SetResult(true);
            OnView(view =>
            {
                try
                {
                    view.Close();
                    closed.SetResult(true);
                }
                catch (Exception ex)
                {
                    closed.SetException(ex);
                }
            });
            return closed.Task;
        }

        internal void Cancel() => _isCanceled = true;

        private void OnView(Action<IProgressDialogView> action)
        {
            _view?.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => action(_view)));
        }
    }

    /// <summary>
    /// The progress dialog as its controller sees it.
    /// </summary>
    internal interface IProgressDialogView
    {
        Dispatcher Dispatcher { get; }

        void SetRange(double minimum, double maximum);

        void SetProgress(double value);

        void SetMessage(string message);

        void SetIndeterminate();

        void Close();
    }
}
