// Stand-in for MahApps.Metro (MahApps.Metro.Controls.Dialogs), written from this project's callers.
using System.Threading.Tasks;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Shows dialogs for a view model (the context), owned by the window of the view that
    /// registered it with <see cref="DialogParticipation"/>.
    /// </summary>
    public interface IDialogCoordinator
    {
        Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null);

        /// <summary>
        /// Returns the text entered, or null when the dialog is cancelled.
        /// </summary>
        Task<string> ShowInputAsync(object context, string title, string message);

        /// <summary>
        /// Returns once the dialog is shown; it stays open until the controller closes it.
        /// </summary>
        Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message, bool isCancelable = false);
    }

    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    /// <summary>
    /// Dialog options; the project passes none, so every dialog takes the default look.
    /// </summary>
    public class MetroDialogSettings
    {
    }
}
