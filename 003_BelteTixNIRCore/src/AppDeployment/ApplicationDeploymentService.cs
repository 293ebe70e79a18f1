/*
 * Wraps an injected IApplicationDeployment for update checks and upgrades, logging ClickOnce
 * exceptions and rethrowing them as ApplicationUpgradeException with a localized message. Event
 * subscriptions pass straight through to the injected object. IsUpdateAvailable branches on the
 * static ApplicationDeployment.IsNetworkDeployed. Outside a network deployment it asks the
 * injected object. Inside one it reads the server manifest with InPlaceHostingManager and compares
 * versions without consulting the injected object. Upgrades go through BeginUpdate, which applies
 * the same conversion.
 */
using System;
using System.ComponentModel;
using System.Deployment.Application;
using System.Threading.Tasks;
using BelteTix.NIR.Core.Localization;

namespace BelteTix.NIR.Core.AppDeployment;

public class ApplicationDeploymentService : IApplicationDeploymentService
{
    private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
    private readonly IApplicationDeployment _applicationDeployment;

    public ApplicationDeploymentService(IApplicationDeployment applicationDeployment)
    {
        _applicationDeployment = applicationDeployment;
    }

    public event AsyncCompletedEventHandler? UpdateCompleted
    {
        // Handlers are attached directly to the injected object's event; this class never raises
        // it itself.
        add => _applicationDeployment.UpdateCompleted += value;
        remove => _applicationDeployment.UpdateCompleted -= value;
    }

    public event DeploymentProgressChangedEventHandler UpdateProgressChanged
    {
        add => _applicationDeployment.UpdateProgressChanged += value;
        remove => _applicationDeployment.UpdateProgressChanged -= value;
    }

    public async Task<bool> IsUpdateAvailable()
    {
        try
        {
            // Exceptions thrown while starting the check and those stored in the returned task
            // both surface here. Only the four caught types are converted; any other exception
            // propagates unchanged.
            return await InternalCheckForUpdateAsync();
        }
        catch (TaskCanceledException ex)
        {
            // Arises, for example, when the manifest read reports cancellation, because awaiting a
            // task ended with SetCanceled throws TaskCanceledException.
            Log.Error("Website did not respond before timing out.", ex);
            throw new ApplicationUpgradeException(Messages.Upgrade_WebsiteDown, ex);
        }
        catch (DeploymentDownloadException ex)
        {
            // A manifest read error reaches here wrapped by the completion handler below. Like a
            // timeout, it is reported as the website being down.
            if (Log.IsErrorEnabled) Log.Error(Messages.Upgrade_WebsiteDown, ex);

            throw new ApplicationUpgradeException(Messages.Upgrade_WebsiteDown, ex);
        }
        catch (InvalidDeploymentException ex)
        {
            if (Log.IsErrorEnabled) Log.Error(Messages.Upgrade_CorruptClickOnceErr, ex);

            throw new ApplicationUpgradeException(Messages.Upgrade_CorruptClickOnceErr, ex);
        }
        catch (InvalidOperationException ex)
        {
            if (Log.IsErrorEnabled) Log.Error(Messages.Upgrade_InProgressErr, ex);
            throw new ApplicationUpgradeException(Messages.Upgrade_InProgressErr, ex);
        }
    }

    private Task<bool> InternalCheckForUpdateAsync()
    {
        // Outside a network-deployed run the injected deployment answers: the mock its own result,
        // ClickOnce an InvalidDeploymentException, which the caller converts.
        if (!ApplicationDeployment.IsNetworkDeployed)
            return Task.Run(() => _applicationDeployment.CheckForUpdate());

        var tcs = new TaskCompletionSource<bool>();
        var uri = ApplicationDeployment.CurrentDeployment.UpdateLocation;
        var currentVersion = ApplicationDeployment.CurrentDeployment.CurrentVersion;

        // In a network-deployed run the manifest is read directly; the hosting manager is disposed
        // once the read has ended.
        var iphm = new InPlaceHostingManager(uri, false);
        Log.Debug("Upgrade URL {0}", uri);

        // The handler is subscribed before GetManifestAsync starts the read. Each branch returns
        // right after completing tcs, because a second Set call would throw.
        iphm.GetManifestCompleted += (_, args) =>
        {
            if (args.Error != null)
            {
                Log.Error(args.Error, "Deployment manifest with error.");
                tcs.SetException(new DeploymentDownloadException("Unable to read application manifest.", args.Error));
                return;
            }

            if (args.Cancelled)
            {
                Log.Debug("Deployment manifest cancelled.");
                tcs.SetCanceled();
                return;
            }

            Log.Debug("Deployment manifest read.  Server version is {0}, local version is {1}.", args.Version,
                      currentVersion);
            tcs.SetResult(args.Version > currentVersion);
        };

        // ContinueWith without options runs whether the task succeeded, faulted or was cancelled.
        tcs.Task.ContinueWith(_ => iphm.Dispose());
        iphm.GetManifestAsync();

        return tcs.Task;
    }

    /// <summary>
    /// Runs the update synchronously; its boolean result is discarded, and only exceptions reach
    /// the caller.
    /// </summary>
    public void UpgradeApplication() => BeginUpdate(() => _applicationDeployment.Update());

    /// <summary>
    /// Only errors raised while starting UpdateAsync are converted here; the outcome arrives later
    /// through UpdateCompleted.
    /// </summary>
    public void UpgradeApplicationAsync() => BeginUpdate(() => _applicationDeployment.UpdateAsync());

    public void UpdateAsyncCancel() => _applicationDeployment.UpdateAsyncCancel();

    /// <summary>
    /// Reports the injected object's answer, which is true for the mock, not the static flag that
    /// steers IsUpdateAvailable.
    /// </summary>
    public bool IsNetworkDeployed => _applicationDeployment.IsNetworkDeployed;

    private void BeginUpdate(Action updateCommand)
    {
        try
        {
            updateCommand.Invoke();
        }
        catch (TrustNotGrantedException ex)
        {
            if (Log.IsErrorEnabled) Log.Error(Messages.Upgrade_InsufficientRights, ex);
            throw new ApplicationUpgradeException(Messages.Upgrade_InsufficientRights, ex);
        }
        catch (InvalidDeploymentException ex)
        {
            if (Log.IsErrorEnabled) Log.Error(Messages.Upgrade_CorruptClickOnceErr, ex);
            throw new ApplicationUpgradeException(Messages.Upgrade_CorruptClickOnceErr, ex);
        }
        catch (DeploymentDownloadException ex)
        {
            // Unlike the update check, a download failure here reports that the update cannot be
            // downloaded, not that the website is down.
            if (Log.IsErrorEnabled) Log.Error(Messages.Upgrade_CannotDownload, ex);
            throw new ApplicationUpgradeException(Messages.Upgrade_CannotDownload, ex);
        }
        catch (InvalidOperationException ex)
        {
            if (Log.IsErrorEnabled) Log.Error(Messages.Upgrade_InProgressErr, ex);
            throw new ApplicationUpgradeException(Messages.Upgrade_InProgressErr, ex);
        }
    }
}
