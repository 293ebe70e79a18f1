// Stand-in for MahApps.Metro (MahApps.Metro.Controls.Dialogs.DialogCoordinator), written from this project's callers.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Shows each dialog as a modal window owned by the window of the view registered for the
    /// context, on that view's dispatcher, whichever thread asks.
    /// </summary>
    public class DialogCoordinator : IDialogCoordinator
    {
        public static readonly IDialogCoordinator Instance = new DialogCoordinator();

        /// <summary>
        /// The settings argument is ignored here, whereas MahApps applies it (its button texts, for
        /// one), so the buttons in this stub always read OK and Cancel.
        /// </summary>
        public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            return ShowOnHost(context, owner =>
            {
                // Closing the window without a button counts as the last button.
                var result = style == MessageDialogStyle.AffirmativeAndNegative ? MessageDialogResult.Negative : MessageDialogResult.Affirmative;
                var dialog = new DialogWindow(owner, title, message);
                dialog.AddButton("OK", true, () => result = MessageDialogResult.Affirmative);
                if (style == MessageDialogStyle.AffirmativeAndNegative)
                {
                    dialog.AddButton("Cancel", false, () => result = MessageDialogResult.Negative);
                }

                // ShowDialog opens a separate modal window, unlike MahApps, which shows the dialog
                // as an overlay inside the host MetroWindow.
                dialog.ShowDialog();
                return result;
            });
        }

        public Task<string> ShowInputAsync(object context, string title, string message)
        {
            return ShowOnHost(context, owner =>
            {
                string result = null;
                var dialog = new DialogWindow(owner, title, message);
                var input = new TextBox();
                dialog.AddContent(input);
                dialog.AddButton("OK", true, () => result = input.Text);
                dialog.AddButton("Cancel", false, () => result = null);
                dialog.Loaded += (sender, e) => input.Focus();
                dialog.ShowDialog();
                return result;
            });
        }

        public Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message, bool isCancelable = false)
        {
            var shown = new TaskCompletionSource<ProgressDialogController>();
            ShowOnHost(context, owner =>
            {
                try
                {
                    var dialog = new ProgressDialog(owner, title, message, isCancelable);
                    dialog.Loaded += (sender, e) => shown.TrySetResult(dialog.Controller);
                    return dialog.ShowDialog();
                }
                catch (Exception ex)
                {
                    shown.TrySetException(ex);
                    return false;
                }
            });
            return shown.Task;
        }

        private static Task<T> ShowOnHost<T>(object context, Func<Window, T> show)
        {
            var host = DialogParticipation.GetHost(context)
                ?? throw new InvalidOperationException("No view has registered this view model with DialogParticipation.Register, so its dialog has no window.");
            // Any window can own the dialog here, and with no window it is centred on the screen,
            // whereas MahApps throws when the registered view is not inside a MetroWindow.
            return host.Dispatcher.InvokeAsync(() => show(Window.GetWindow(host))).Task;
        }
    }

    /// <summary>
    /// A plain dialog window: the message, any extra content, then a row of buttons. A button
    /// runs its action and closes the window; Escape closes it too.
    /// </summary>
    internal class DialogWindow : Window
    {
        private readonly StackPanel _body = new StackPanel { Margin = new Thickness(16) };
        private readonly StackPanel _buttons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 12, 0, 0)
        };

        internal DialogWindow(Window owner, string title, string message)
        {
            Owner = owner;
            Title = title;
            WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            MinWidth = 360;
            MessageText = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 520 };
            _body.Children.Add(MessageText);
            Content = _body;
            PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Escape) Close();
            };
        }

        internal TextBlock MessageText { get; }

        internal void AddContent(FrameworkElement element)
        {
            element.Margin = new Thickness(0, 12, 0, 0);
            _body.Children.Add(element);
        }

        internal Button AddButton(string text, bool isDefault, Action onClick, bool closes = true)
        {
            if (_buttons.Parent == null) _body.Children.Add(_buttons);
            var button = new Button { Content = text, IsDefault = isDefault, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
            button.Click += (sender, e) =>
            {
                onClick();
                if (closes) Close();
            };
            _buttons.Children.Add(button);
            return button;
        }
    }

    /// <summary>
    /// A progress dialog: it closes only through its controller. Cancel (button, Escape or the
    /// window's close box) marks the controller canceled when the dialog is cancelable.
    /// </summary>
    internal class ProgressDialog : DialogWindow, IProgressDialogView
    {
        private readonly ProgressBar _bar = new ProgressBar { Height = 16, Minimum = 0, Maximum = 1 };
        private bool _closing;

        internal ProgressDialog(Window owner, string title, string message, bool isCancelable)
            : base(owner, title, message)
        {
            Controller = new ProgressDialogController(this);
            AddContent(_bar);
            if (isCancelable)
            {
                Button cancel = null;
                cancel = AddButton("Cancel", false, () => Cancel(cancel), false);
                Closing += (sender, e) => Cancel(cancel);
            }

            Closing += (sender, e) => e.Cancel = !_closing;
        }

        internal ProgressDialogController Controller { get; }

        public void SetRange(double minimum, double maximum)
        {
            _bar.Minimum = minimum;
            _bar.Maximum = maximum;
        }

        public void SetProgress(double value)
        {
            _bar.IsIndeterminate = false;
            _bar.Value = value;
        }

        public void SetMessage(string message) => MessageText.Text = message;

        public void SetIndeterminate() => _bar.IsIndeterminate = true;

        void IProgressDialogView.Close()
        {
            _closing = true;
            Close();
        }

        private void Cancel(Button cancel)
        {
            if (_closing) return;
            Controller.Cancel();
            cancel.IsEnabled = false;
        }
    }
}
