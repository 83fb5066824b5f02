/*
 * Runs add-in probes in the shared host fixture's add-in domain and checks the strings they
 * return, which join each probe's observations with commas and bars.
 */
using Xunit;

namespace TeltaTro.MelsaNex.Interop.Tests
{
    [Collection("Host")]
    public class DockWindowTests
    {
        private readonly HostFixture _host;

        public DockWindowTests(HostFixture host)
        {
            _host = host;
        }

        [Fact]
        public void AddInDocksFloatsPinsActivatesAndClosesItsWindow()
        {
            Assert.Equal("Layers,Right,200,300,False|True,10,20,110,220,True,True,False,True|1",
                _host.CallInAddIn("AddInProbe", "DockWindows"));
            // Once the probe returns, the host application lists no dock windows.
            Assert.Empty(_host.Application.DockWindows);
        }

        [Fact]
        public void HostErrorsReachTheAddInAsExceptionsWithTheWindowId()
        {
            Assert.Equal("True,True", _host.CallInAddIn("AddInProbe", "DockWindowErrors"));
        }
    }
}
