/*
 * Sets properties directly on view models that are never activated, then reads the first error
 * message for each property through INotifyDataErrorInfo.
 */
using System.Linq;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.ContextTargets;
using BelteTix.NIR.ModuleConfig.Controllers;
using BelteTix.NIR.ModuleConfig.ViewModels;
using Prism.Events;
using Xunit;

namespace BelteTix.NIR.Tests.Config
{
    /// <summary>
    /// The entry rules of the configuration pages; no controller call is made.
    /// </summary>
    public class ConfigValidationTests
    {
        private readonly EventAggregator _events = new EventAggregator();
        private readonly ConfigRabbitController _rabbit;

        public ConfigValidationTests()
        {
            _rabbit = new ConfigRabbitController(new NirControllerContext(new Connection("127.0.0.1", 2000)), _events);
        }

        /// <summary>
        /// First error message for the property, or null when GetErrors returns null or an empty
        /// list.
        /// </summary>
        private static string Error(System.ComponentModel.INotifyDataErrorInfo page, string property) => page.GetErrors(property)?.Cast<string>().FirstOrDefault();

        [Fact]
        public void StaticAddressesMustBeIpAddressesAndDhcpHostNamesValidHostNames()
        {
            var page = new ChangeControllerIpViewModel(_events, _rabbit) { IpAddressType = IpType.Static };

            page.IpAddressStr = "300.1.1.1";
            page.SubnetStr = "255.255.255.0";
            // In static mode only the address is checked: an empty gateway and a host name that is
            // not an address are accepted.
            page.GatewayStr = "";
            page.DnsHostname = "not-an-address";
            Assert.Equal("Not a valid IP address.", Error(page, nameof(page.IpAddressStr)));
            Assert.Null(Error(page, nameof(page.SubnetStr)));
            Assert.Null(Error(page, nameof(page.GatewayStr)));
            Assert.Null(Error(page, nameof(page.DnsHostname)));

            // In DHCP mode the address is no longer checked but the host name is; a space makes it
            // invalid, reported with the same IP address message.
            page.IpAddressType = IpType.Dhcp;
            page.IpAddressStr = "";
            page.DnsHostname = "nir-line1";
            Assert.Null(Error(page, nameof(page.IpAddressStr)));
            Assert.Null(Error(page, nameof(page.DnsHostname)));
            page.DnsHostname = "nir line1";
            Assert.Equal("Not a valid IP address.", Error(page, nameof(page.DnsHostname)));
        }

        [Fact]
        public void LocationMaximumMustExceedTheMinimumInScanFrameModeOnly()
        {
            // A minimum above the maximum is accepted until scan frame mode is on; switching the
            // mode rechecks LocationMax without it being set again.
            var page = new SystemSetupViewModel(_rabbit, _events, new Dialogs()) { LocationMin = 10, LocationMax = 5 };
            Assert.Null(Error(page, nameof(page.LocationMax)));

            page.IsScanFrameMode = true;
            Assert.Equal("Maximum must be greater than minimum.", Error(page, nameof(page.LocationMax)));
            // 11 is greater than 10, which clears the error.
            page.LocationMax = 11;
            Assert.False(page.HasErrors);
        }

        [Fact]
        public void UnitOfMeasureLongerThan20CharactersIsAnError()
        {
            // 21 characters fails and exactly 20 passes, so the limit is inclusive.
            var page = new ProductCalibrationViewModel { UnitOfMeasure = new string('x', 21) };
            Assert.Equal("Must not be longer than 20 characters.", Error(page, nameof(page.UnitOfMeasure)));

            page.UnitOfMeasure = new string('x', 20);
            Assert.False(page.HasErrors);
        }
    }
}
