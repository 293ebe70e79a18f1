using System;
using System.Text;
using BelteTix.NIR.Controller;
using BelteTix.NIR.Controller.Audit;
using BelteTix.NIR.Controller.ContextTargets;
using Xunit;

namespace BelteTix.NIR.Tests.Controller
{
    public class AuditProxyTests
    {
        /// <summary>Answers version 1.49 and a system-variables reply with the alarm bit set.</summary>
        private class AlarmedClient : IRabbitClient
        {
            public Connection ControllerConnection { get; set; }

            public byte[] ExecuteCommand(params IControllerCommand[] commands)
            {
                if (commands[0].CommandBuffer[0] == 0x31)
                    return new byte[] { 0, 1, 49 };
                var reply = new byte[commands[0].ResponseBytesCount];
                reply[1] = 0b100;
                Encoding.UTF8.GetBytes("Line 1").CopyTo(reply, 3 + 7);
                return reply;
            }

            public bool IsValid() => true;
        }

        [Fact]
        public void AlarmedReadThroughTheAuditProxyCallsTheAlarmCallback()
        {
            var client = new AlarmedClient();
            var alarms = 0;
            var context = AuditLoggingFactory.CreateWithTarget<NirControllerContext>(
                new NirControllerContext(client), new object[] { client }, () => alarms++);

            var systemVariables = context.ReadSystemVariables();

            Assert.Equal("Line 1", systemVariables.ControllerName);
            Assert.Equal(1, alarms);
        }
    }
}
