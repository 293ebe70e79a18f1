/*
 * Contract the application uses for updates: an asynchronous availability check, synchronous or
 * asynchronous upgrade with cancellation, and progress and completion events.
 */
using System.ComponentModel;
using System.Deployment.Application;
using System.Threading.Tasks;

namespace BelteTix.NIR.Core.AppDeployment;

public interface IApplicationDeploymentService
{
    event AsyncCompletedEventHandler? UpdateCompleted;
    event DeploymentProgressChangedEventHandler UpdateProgressChanged;

    Task<bool> IsUpdateAvailable();

    void UpgradeApplication();

    void UpgradeApplicationAsync();

    void UpdateAsyncCancel();

    bool IsNetworkDeployed { get; }
}
