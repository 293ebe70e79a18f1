/*
 * Lets the user view and change a controller's Ethernet settings: IP address, subnet mask,
 * gateway, DNS host name, and DHCP or static mode. Each time the view becomes active, the settings
 * are read from the controller into string properties, and each property setter reruns that
 * property's validation rule and clears the status message. Save runs every rule, turns the
 * non-blank strings into IPAddress values and writes them back through the same controller. Any
 * exception from reading or writing is published as an ExceptionRaisedEvent instead of being
 * thrown. The rules depend on IpAddressType, so whether a field counts as valid changes with the
 * mode.
 */
using System;
using System.Net;
using BelteTix.NIR.Controller.Common;
using BelteTix.NIR.ModuleConfig.Controllers;
using BelteTix.NIR.Core.PubSubEvents;
using Prism.Commands;
using Prism.Events;
using Prism;
using BelteTix.NIR.ModuleConfig.Localization;
using MvvmValidation;

namespace BelteTix.NIR.ModuleConfig.ViewModels
{
    public class ChangeControllerIpViewModel : ValidatableViewModelBase, IActiveAware
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ConfigRabbitController _controller;
        private string _ipAddressStr;
        private string _subnetStr;
        private string _gatewayStr;
        private string _dnsHostname;
        private string _userMsg;
        /// <summary>
        /// Decides which validation rules apply: static mode checks the address fields, DHCP mode
        /// checks only the host name.
        /// </summary>
        private IpType _ipAddressType;
        private bool _isActive;

        public ChangeControllerIpViewModel(IEventAggregator eventAggregator, ConfigRabbitController controller)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _controller = controller ?? throw new ArgumentNullException(nameof(controller));

            SaveCommand = new DelegateCommand(SaveToController);
            // The rules are registered once, after the command, and the setters look them up by
            // property name.
            ConfigureValidationRules();
        }

        public DelegateCommand SaveCommand { get; set; }

        public string UserMsg
        {
            get => _userMsg;
            set => SetProperty(ref _userMsg, value);
        }

        public string IpAddressStr
        {
            get => _ipAddressStr;
            set
            {
                SetProperty(ref _ipAddressStr, value);
                // Runs only the rule registered under this property's name, which is the caller's
                // name, so a field's error updates as soon as it is typed.
                Validator.ValidateCaller();
                // Clears the success text from an earlier save once the user edits any field.
                UserMsg = string.Empty;
            }
        }

        public string SubnetStr
        {
            get => _subnetStr;
            set
            {
                SetProperty(ref _subnetStr, value);
                Validator.ValidateCaller();
                UserMsg = string.Empty;
            }
        }

        public string GatewayStr
        {
            get => _gatewayStr;
            set
            {
                SetProperty(ref _gatewayStr, value);
                Validator.ValidateCaller();
                UserMsg = string.Empty;
            }
        }

        public string DnsHostname
        {
            get => _dnsHostname;
            set
            {
                SetProperty(ref _dnsHostname, value);
                Validator.ValidateCaller();
                UserMsg = string.Empty;
            }
        }

        public IpType IpAddressType
        {
            get => _ipAddressType;
            // Changing the mode does not rerun the address rules; SaveToController's ValidateAll
            // checks them against whatever mode is current.
            set
            {
                SetProperty(ref _ipAddressType, value);
                UserMsg = string.Empty;
            }
        }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                IsActiveChanged?.Invoke(this, new EventArgs());
                // Every activation reads the controller again, so edits that were not saved are
                // overwritten by the controller's current values.
                if (_isActive)
                {
                    InitializeModel();
                }
            }
        }

        public event EventHandler IsActiveChanged;

        private void InitializeModel()
        {
            try
            {
                var ipInfo = _controller.ReadControllerEthernetSettings();

                // The type is assigned last, so the address setters below validate against the
                // mode left from before this read.
                DnsHostname = ipInfo.DnsHostName;
                // A null gateway from the controller becomes a null string, which fails the
                // static-mode rule because TryParse(null) returns false.
                GatewayStr = ipInfo.Gateway?.ToString();
                IpAddressStr = ipInfo.IpAddress?.ToString();
                SubnetStr = ipInfo.NetMask?.ToString();
                IpAddressType = ipInfo.DhcpEnable ? IpType.Dhcp : IpType.Static;
            }
            catch (Exception exception)
            {
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(exception, null));
            }
        }

        private void SaveToController()
        {
            var result = Validator.ValidateAll();
            // An invalid form returns without a message; the errors are already shown through the
            // validator.
            if (!result.IsValid) { return; }

            try
            {
                var ipInfo = new IpAddressInfo
                {
                    DhcpEnable = IpAddressType == IpType.Dhcp,
                    DnsHostName = DnsHostname,
                };
                // Blank fields leave the matching IpAddressInfo property unset. In DHCP mode the
                // address rules pass without checking, so a malformed non-blank string reaches
                // Parse here, and its FormatException is handled by the catch below.
                if (!string.IsNullOrWhiteSpace(IpAddressStr))
                {
                    ipInfo.IpAddress = IPAddress.Parse(IpAddressStr);
                }
                if (!string.IsNullOrWhiteSpace(SubnetStr))
                {
                    ipInfo.NetMask = IPAddress.Parse(SubnetStr);
                }
                if (!string.IsNullOrWhiteSpace(GatewayStr))
                {
                    ipInfo.Gateway = IPAddress.Parse(GatewayStr);
                }

                _controller.WriteControllerEthernetSettings(ipInfo);

                UserMsg = Messages.SuccessControllerSave;
            }
            catch (Exception exception)
            {
                _eventAggregator.GetEvent<ExceptionRaisedEvent>().Publish(new ExceptionRaisedEventArgs(exception, null));
            }
        }

        private void ConfigureValidationRules()
        {
            Validator.AddRule(nameof(IpAddressStr), () =>
            {
                if (IpAddressType == IpType.Static)
                {
                    // TryParse also accepts IPv6 and short IPv4 forms; for example "10.1" parses
                    // as 10.0.0.1.
                    return RuleResult.Assert(IPAddress.TryParse(IpAddressStr, out var _), Messages.UserMsgIpNotValid);
                }
                return RuleResult.Valid();
            });
            Validator.AddRule(nameof(SubnetStr), () =>
            {
                if (IpAddressType == IpType.Static)
                {
                    return RuleResult.Assert(IPAddress.TryParse(SubnetStr, out var _), Messages.UserMsgIpNotValid);
                }
                return RuleResult.Valid();
            });
            Validator.AddRule(nameof(GatewayStr), () =>
            {
                if (IpAddressType != IpType.Static) return RuleResult.Valid();
                // The gateway is optional even in static mode; a blank value passes.
                if (string.IsNullOrWhiteSpace(GatewayStr)) return RuleResult.Valid();

                return RuleResult.Assert(IPAddress.TryParse(GatewayStr, out var _), Messages.UserMsgIpNotValid);
            });
            Validator.AddRule(nameof(DnsHostname), () =>
            {
                // In static mode the host name is never checked; otherwise non-blank text must
                // be a host name or an IP address.
                if (IpAddressType == IpType.Static) return RuleResult.Valid();
                if (string.IsNullOrWhiteSpace(DnsHostname)) return RuleResult.Valid();

                return RuleResult.Assert(Uri.CheckHostName(DnsHostname) != UriHostNameType.Unknown, Messages.UserMsgIpNotValid);
            });
        }
    }
}
