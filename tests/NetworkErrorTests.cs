/*
 * Checks how use cases fail. A server error envelope becomes a ResponseError with its code, title
 * and text, and an unreachable server gives code -1 after three attempts. Fails from NetworkTests
 * runs each observable and asserts that it failed with a ResponseError.
 */
using System;
using System.Text.RegularExpressions;
using Main;
using Main.DataSource;
using Xunit;
using static Tests.NetworkTests;

namespace Tests
{
    /// <summary>The error paths every network job rests on: the error envelope, the fatal codes and a server that is down.</summary>
    public class NetworkErrorTests : IDisposable
    {
        readonly TestWorld _world = new TestWorld();

        public void Dispose() { _world.Dispose(); }

        [Fact]
        public void ErrorEnvelopeFailsTheCallWithItsCode()
        {
            // No login yet: the empty token is refused.
            Assert.Equal(101, Fails(new GetReminderUseCase().Execute()).code);
            Login();
            // An unknown agent id is refused with code 102, and the error text names the id.
            var e = Fails(new GetTalkUseCase().Execute(new TalkRequestModel { agentId = "zz", saying = "hi" }));
            Assert.Equal(102, e.code);
            Assert.NotEmpty(e.title);
            Assert.Contains("zz", e.text);
        }

        [Fact]
        public void ServerDownIsCodeMinusOneAfterThreeTries()
        {
            var settings = ApiSettings.data;
            var baseUrl = settings.baseUrl;
            // Points the shared settings at an address where no server answers; the finally
            // restores the base URL because ApiSettings.data is shared with later tests.
            settings.baseUrl = "http://127.0.0.1:9/api";
            try
            {
                App.instance.user.mainAgentId = "a01";
                var e = Fails(new LoginUseCase().Execute());
                Assert.Equal(-1, e.code);
                Assert.Equal("通信に失敗しました", e.title);
                // Each attempt logs its own POST line, so three matches mean three tries.
                Assert.Equal(3, Regex.Matches(_world.Screen, @"---- POST : http://127\.0\.0\.1:9/api/login").Count);
            }
            finally { settings.baseUrl = baseUrl; }
        }
    }
}
