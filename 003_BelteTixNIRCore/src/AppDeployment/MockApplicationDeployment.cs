using System;
using System.ComponentModel;
using System.Deployment.Application;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace BelteTix.NIR.Core.AppDeployment;

/// <summary>
///     Mock handler for ClickOnce functions.  <see cref="ApplicationDeployment"/> does not work outside of a
///     ClickOnce application, so this will mock these functions so the application can still be tested outside of a
///     ClickOnce publish.
/// </summary>
public class MockApplicationDeployment : IApplicationDeployment
{
    private readonly ConstructorInfo _progressEventCtor;

    private const long TotalBytes = 10000;
    private readonly DeploymentProgressState _deployState;
    private CancellationTokenSource? _tokenSource;
    private readonly object _userState = new();
    private readonly string _groupName = "GroupName";

    public MockApplicationDeployment()
    {
        // DeploymentProgressChangedEventArgs has no public constructor, so the non-public one
        // taking parameters is invoked by reflection.
        _progressEventCtor = typeof(DeploymentProgressChangedEventArgs)
           .GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance)
           .FirstOrDefault(c => c.GetParameters().Any());
    }

    public event AsyncCompletedEventHandler? UpdateCompleted;
    public event DeploymentProgressChangedEventHandler? UpdateProgressChanged;

    public bool CheckForUpdate()
    {
        Thread.Sleep( 1000);
        return true;
    }

    public bool Update()
    {
        Thread.Sleep(1000);
        return true;
    }

    /// <summary>
    /// This is async void, so exceptions other than cancellation escape to the synchronization
    /// context.
    /// </summary>
    public async void UpdateAsync()
    {
        _tokenSource = new CancellationTokenSource();

        try
        {
            await MockUpdateApplication();
        }
        catch (TaskCanceledException)
        {
            // A cancelled run still raises UpdateCompleted, with Cancelled set to true.
            UpdateCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, true, null));
        }

        _tokenSource.Dispose();
        _tokenSource = null;
    }

    public void UpdateAsyncCancel() => _tokenSource?.Cancel();

    public bool IsNetworkDeployed => true;

    /// <summary>
    ///     Mock an application update and completion.
    /// </summary>
    private Task MockUpdateApplication()
    {
        var token = _tokenSource!.Token;

        // Passing the token to ContinueWith skips the completion step when the work is cancelled,
        // and the resulting TaskCanceledException is handled in UpdateAsync.
        return Task.Run(() => MockUpdate(token), token).ContinueWith(_ => MockUpdateComplete(token), token);
    }

    /// <summary>
    ///     This is the work to do when the application "updates" - raise the update progress changed event until
    ///     100%.
    /// </summary>
    private void MockUpdate(CancellationToken token)
    {
        // Steps of 100 over 10000 bytes produce 100 events, reaching 99 percent. For example, step
        // 9900 gives 9900*100/10000 = 99.
        for (var progressStep = 0; progressStep < TotalBytes; progressStep += 100)
        {
            if (token.IsCancellationRequested) break;

            Thread.Sleep(150);
            var percent = Convert.ToInt32(progressStep*100/TotalBytes);
            UpdateProgressChanged?.Invoke(this, CreateProgressArgs(percent, progressStep, TotalBytes));
        }
    }

    /// <summary>
    ///     Finish the update by raising the Completed
    /// </summary>
    private void MockUpdateComplete(CancellationToken token) => UpdateCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, token.IsCancellationRequested, null));

    private DeploymentProgressChangedEventArgs CreateProgressArgs(int percent, long bytesRead, long totalBytes) =>
        (DeploymentProgressChangedEventArgs) _progressEventCtor?.Invoke(new object?[]
                                                                        {
                                                                            percent, _userState, bytesRead,
                                                                            totalBytes, _deployState, _groupName
                                                                        });
}
