/*
 * Implements IApplicationDeployment by forwarding each event subscription and call to
 * ApplicationDeployment.CurrentDeployment, fetched again on every access. Apart from
 * IsNetworkDeployed, which reads the static flag, every member relies on CurrentDeployment, which
 * throws InvalidDeploymentException outside a network-deployed run.
 */
using System.ComponentModel;
using System.Deployment.Application;

namespace BelteTix.NIR.Core.AppDeployment;

public class NirApplicationDeployment : IApplicationDeployment
{
    public event AsyncCompletedEventHandler? UpdateCompleted
    {
        add => ApplicationDeployment.CurrentDeployment.UpdateCompleted += value;
        remove => ApplicationDeployment.CurrentDeployment.UpdateCompleted -= value;
    }

    public event DeploymentProgressChangedEventHandler? UpdateProgressChanged
    {
        add => ApplicationDeployment.CurrentDeployment.UpdateProgressChanged += value;
        remove => ApplicationDeployment.CurrentDeployment.UpdateProgressChanged -= value;
    }

    public bool CheckForUpdate() => ApplicationDeployment.CurrentDeployment.CheckForUpdate();

    public bool Update() => ApplicationDeployment.CurrentDeployment.Update();

    /// <summary>
    /// Returns once the update has started; progress and completion come through the forwarded
    /// events.
    /// </summary>
    public void UpdateAsync() => ApplicationDeployment.CurrentDeployment.UpdateAsync();

    public void UpdateAsyncCancel() => ApplicationDeployment.CurrentDeployment.UpdateAsyncCancel();

    public bool IsNetworkDeployed => ApplicationDeployment.IsNetworkDeployed;
}
