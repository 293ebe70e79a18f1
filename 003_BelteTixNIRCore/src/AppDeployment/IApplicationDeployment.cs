/*
 * Abstracts the ClickOnce deployment operations the update service needs, so either a
 * ClickOnce-backed implementation or a mock can be injected.
 */
using System.ComponentModel;
using System.Deployment.Application;

namespace BelteTix.NIR.Core.AppDeployment;

public interface IApplicationDeployment
{
    event AsyncCompletedEventHandler? UpdateCompleted;
    event DeploymentProgressChangedEventHandler UpdateProgressChanged;

    bool CheckForUpdate();
    bool Update();
    void UpdateAsync();
    void UpdateAsyncCancel();

    bool IsNetworkDeployed { get; }
}
