/*
 * Stands in for the MahApps dialog coordinator: message dialogs return the preset Answer at once,
 * progress dialogs all return the one Progress controller, and both record their titles; input
 * dialogs return null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using MahApps.Metro.Controls.Dialogs;

namespace BelteTix.NIR.Tests
{
    /// <summary>
    /// Answers the pages' dialogs as the user would and records the titles shown; WPF dialogs
    /// cannot show under Mono. The progress dialog is the stand-in's controller without a view.
    /// </summary>
    internal class Dialogs : IDialogCoordinator
    {
        /// <summary>
        /// Negative unless a test sets it, so by default every message dialog is declined.
        /// </summary>
        public MessageDialogResult Answer { get; set; } = MessageDialogResult.Negative;

        public List<string> Titles { get; } = new List<string>();

        /// <summary>
        /// Built by reflection through a non-public constructor, passing one null argument.
        /// </summary>
        public ProgressDialogController Progress { get; } = (ProgressDialogController)Activator.CreateInstance(
            typeof(ProgressDialogController), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { null }, null);

        /// <summary>
        /// Calls the controller's non-public Cancel by reflection on the one shared controller.
        /// </summary>
        public void CancelProgress() => typeof(ProgressDialogController).GetMethod("Cancel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Progress, null);

        public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            // The lock keeps concurrent adds from corrupting the list, which is not thread-safe by
            // itself.
            lock (Titles) Titles.Add(title);
            return Task.FromResult(Answer);
        }

        public Task<string> ShowInputAsync(object context, string title, string message) => Task.FromResult<string>(null);

        public Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message, bool isCancelable = false)
        {
            lock (Titles) Titles.Add(title);
            return Task.FromResult(Progress);
        }
    }
}
