using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using IxbeRo.Sync;
using PelvoFen;
using PelvoFen.Domain.Applications;
using Xunit;

namespace IxbeRo.Tests
{
    public class SyncTests
    {
        /// <summary>Answers one request on 127.0.0.1 and keeps what it was sent.</summary>
        sealed class OneShotServer : IDisposable
        {
            readonly HttpListener _listener = new HttpListener();
            readonly Task _serving;
            public readonly string BaseUrl;
            public string PathAndQuery, Body;

            public OneShotServer(string reply)
            {
                // Port 0 lets the system pick a free port. The probe is stopped at once so
                // HttpListener can bind it.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                // HttpListener accepts only prefixes that end in a slash.
                BaseUrl = "http://127.0.0.1:" + port + "/RenreLioServ/";
                _listener.Prefixes.Add(BaseUrl);
                _listener.Start();
                // Serves exactly one request; GetContext blocks until it comes.
                _serving = Task.Run(() =>
                {
                    var context = _listener.GetContext();
                    PathAndQuery = context.Request.Url.PathAndQuery;
                    // Path and body are kept before the reply is written, so they are set once the
                    // client has its answer.
                    using (var reader = new StreamReader(context.Request.InputStream))
                        Body = reader.ReadToEnd();
                    var bytes = System.Text.Encoding.UTF8.GetBytes(reply);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                });
            }

            public void Dispose()
            {
                // Waits at most 5 seconds for the one request. Closing the listener then also ends
                // a GetContext still waiting.
                _serving.Wait(5000);
                _listener.Close();
            }
        }

        /// <summary>
        /// Preferences held in memory; the service reads the agent, URL and PIN from them.
        /// </summary>
        sealed class Preferences : IAppPreferences
        {
            string _agent, _url, _pin;
            bool _locked;
            public Preferences(string agent, string url, string pin) { _agent = agent; _url = url; _pin = pin; }
            public string getAgentID() => _agent;
            public void setAgentID(string agentID) => _agent = agentID;
            public string getServiceUrl() => _url;
            public void setServiceUrl(string url) => _url = url;
            public Version CalcDBVersion { get; set; }
            public bool getAppLockStatus() => _locked;
            public void setAppLockStatus(bool lockApp) => _locked = lockApp;
            public void SetSecretaryPin(string secretaryPin) => _pin = secretaryPin;
            public string GetSecretaryPin() => _pin;
        }

        sealed class MemoryESignRepository : IESignNumberRepository
        {
            public ESignNumberGeneratorState State = new ESignNumberGeneratorState { Prefixes = new List<string>() };
            /// <summary>
            /// Load hands out a copy of the prefixes, so the generator's changes reach State only
            /// through Save.
            /// </summary>
            public ESignNumberGeneratorState Load() => new ESignNumberGeneratorState { Prefixes = new List<string>(State.Prefixes), Sequence = State.Sequence };
            public void Save(ESignNumberGeneratorState state) => State = state;
        }

        /// <summary>
        /// Agent 1234 with PIN 4134; the other services are left null.
        /// </summary>
        static BootstrapService Service(string url, ESignNumberGeneratorV2 eSign = null)
        {
            var prefs = new Preferences("1234", url, "4134");
            return new BootstrapService(SyncSettings.FactoryCreate(prefs), new AgentInfo(prefs), null, null, null, null, new AgentDatabase.NullLogger(), eSign);
        }

        [Fact]
        public void SecretaryPinIsCheckedOnThePdaPageWithTheAgentInTheUrl()
        {
            using (var server = new OneShotServer("true"))
            {
                Assert.True(Service(server.BaseUrl).ValidateSecretaryPIN());
                // The agent is a path segment and the PIN a query value.
                Assert.Equal("/RenreLioServ/PDA.aspx/ValidateSecretaryPIN/1234?SecretaryPIN=4134&IsSqlCe=False", server.PathAndQuery);
            }
        }

        [Fact]
        public void SyncCounterPostsThePinAndTheCountAndKeepsThePrefixes()
        {
            var repository = new MemoryESignRepository();
            // With (1, 10, 2), each prefix gives numbers 01 to 10 and two prefixes are wanted on
            // hand.
            var generator = new ESignNumberGeneratorV2(repository, 1, 10, 2);
            using (var server = new OneShotServer("[\"K7\",\"K8\"]"))
            {
                Service(server.BaseUrl, generator).UpdateSyncCounter();

                Assert.Equal("/RenreLioServ/PDA.aspx/NextSyncCount", server.PathAndQuery);
                // Count is the number of prefixes wanted, 2, sent with the PIN as form fields.
                Assert.Equal("SecretaryPIN=4134&Count=2", server.Body);
            }
            // Both prefixes of the answer are kept, so none are wanted and numbering starts at
            // K701.
            Assert.Equal(0, generator.NumberOfPrefixesNeeded);
            Assert.Equal("K701", generator.Next());
        }

        [Fact]
        public void AnAnswerThatIsNotJsonAborts()
        {
            // An HTML error page is not JSON and surfaces as an ApplicationException.
            using (var server = new OneShotServer("<html>error</html>"))
                Assert.Throws<ApplicationException>(() => Service(server.BaseUrl).ValidateSecretaryPIN());
        }

        [Theory]
        [InlineData("127.0.0.1", "http://127.0.0.1/RenreLioServ/", "127.0.0.1")]
        [InlineData("https://host.example/Other", "https://host.example/Other/", "https://host.example/Other/")]
        [InlineData("127.0.0.1:8080", "http://127.0.0.1:8080/RenreLioServ/", "127.0.0.1:8080")]
        public void ServiceUriSmartTurnsABareHostIntoTheServiceUrl(string typed, string stored, string shown)
        {
            string saved = null;
            // The setter saves the stored form through the callback.
            var settings = new SyncSettings(null, url => saved = url) { ServiceUriSmart = typed };

            Assert.Equal(stored, saved);
            Assert.Equal(stored, settings.ServiceUri.ToString());
            Assert.Equal(shown, settings.ServiceUriSmart);
        }
    }

    public class ESignNumberTests
    {
        sealed class Repository : IESignNumberRepository
        {
            public ESignNumberGeneratorState State = new ESignNumberGeneratorState { Prefixes = new List<string>() };
            /// <summary>
            /// Load hands back the stored object itself, so the generator's changes show in State
            /// even without a Save.
            /// </summary>
            public ESignNumberGeneratorState Load() => State;
            public void Save(ESignNumberGeneratorState state) => State = state;
        }

        [Fact]
        public void NumbersRunThroughEachPrefixThenTheNext()
        {
            var repository = new Repository();
            var generator = new ESignNumberGeneratorV2(repository, 1, 10, 2);
            // With no prefixes yet, two are wanted.
            Assert.Equal(2, generator.NumberOfPrefixesNeeded);
            generator.AddPrefixes(new List<string> { "A", "B" });

            var numbers = new List<string>();
            for (int i = 0; i < 11; i++)
                numbers.Add(generator.Next());

            Assert.Equal("A01", numbers[0]);
            Assert.Equal("A10", numbers[9]);
            // After A10 the next number moves to B and starts again at 01. A is then used up, so
            // one more prefix is wanted.
            Assert.Equal("B01", numbers[10]);
            Assert.Equal(1, generator.NumberOfPrefixesNeeded);
            Assert.Equal(2, repository.State.Sequence);
        }

        [Fact]
        public void WithNoPrefixLeftNoNumberIsMade()
        {
            var generator = new ESignNumberGeneratorV2(new Repository(), 1, 10, 2);
            // With no prefix left, Next throws rather than make a number.
            Assert.Throws<InvalidOperationException>(() => generator.Next());
        }
    }
}
