/*
 * Checks the add-in domain the shared fixture creates: that the unmanaged host hears of it and its
 * assemblies, that it gets the default manager's dispatch pointer and configuration, that it
 * reaches the host application, and that an application instance id works as a call target only
 * until destroyed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace TeltaTro.MelsaNex.Interop.Tests
{
    [Collection("Host")]
    public class HostTests
    {
        private readonly HostFixture _host;

        public HostTests(HostFixture host)
        {
            _host = host;
        }

        [Fact]
        public void AddInDomainIsReportedAndGetsTheDefaultDomainsState()
        {
            int id = _host.AddIn.Id;
            // The unmanaged host records reported ids per domain id; the add-in's own id must be
            // among its entries.
            Assert.Contains(id, _host.UnmanagedHost.Domains[id]);
            ProAppDomainManager addIn = _host.AddInManager;
            Assert.NotEqual(IntPtr.Zero, addIn.Dispatch);
            Assert.Equal(_host.Manager.Dispatch, addIn.Dispatch);
            Assert.True(addIn.IsNewUx);
            Assert.NotNull(addIn.TeltaTroApplicationInstance);
            Assert.NotNull(addIn.TeltaTroApplicationProxy);

            // The built configuration keeps the existing file's appSetting, and its codeBase file
            // names must equal the private static AssemblyNames array in order, read by
            // reflection, so renaming that field breaks this test.
            XElement config = XElement.Parse(Encoding.UTF8.GetString(_host.Setup.GetConfigurationBytes()));
            Assert.Equal("kept", (string)config.Element("appSettings").Element("add").Attribute("key"));
            var names = (string[])typeof(ProAppDomainManager).GetField("AssemblyNames", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var hrefs = config.Descendants().Where(e => e.Name.LocalName == "codeBase").Select(e => Path.GetFileName((string)e.Attribute("href")));
            Assert.Equal(names, hrefs);
        }

        [Fact]
        public void AddInReachesTheApplication()
        {
            // Captures the add-in call's Console.Out writes; the finally restores the old writer
            // even if the call throws.
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            string[] seen;
            try
            {
                seen = ((string)_host.CallInAddIn("AddInProbe", "Application")).Split('|');
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal("Print 3", printed.ToString().Trim());
            TeltaTroPro.Application app = _host.Application;
            // The reply has ten fields: five compared directly, the sixth only required not to be
            // "0", the last four from the fixture.
            Assert.Equal(new[] { "3", app.Name, app.FullName, app.Version, "" }, seen.Take(5));
            Assert.NotEqual("0", seen[5]);
            Assert.Equal(new[] { "True", _host.Manager.Dispatch.ToString(), "True", _host.AddIn.Id.ToString() }, seen.Skip(6));
        }

        [Fact]
        public void GacAssemblyLoadedInTheAddInDomainIsReported()
        {
            SimpleArg encoded = CallMethodTests.Simple(MbParamType.String);
            _host.AddInManager.CallMethod("System.Web", "System.Web.HttpUtility", "HtmlEncode",
                new Arg[] { CallMethodTests.Simple(MbParamType.String, "<b>") }, encoded, null);
            Assert.Equal("&lt;b&gt;", encoded.Data);
            // HtmlEncode makes the add-in domain load System.Web, which the unmanaged host lists
            // under that domain's id.
            Assert.Contains(_host.UnmanagedHost.Assemblies[_host.AddIn.Id], name => name.StartsWith("System.Web,"));
        }

        [Fact]
        public void ApplicationIdIsACallTargetUntilDestroyed()
        {
            ProAppDomainManager addIn = _host.AddInManager;
            var thisPtr = CallMethodTests.Simple(MbParamType.RefPtr, addIn.GetTeltaTroApplicationInstance());
            Arg[] args = { CallMethodTests.Simple(MbParamType.String, "2*3") };
            SimpleArg result = CallMethodTests.Simple(MbParamType.String);
            addIn.CallMethod("miadm", "TeltaTro.MelsaNex.Interop.ITeltaTro3", "Eval", args, result, thisPtr);
            Assert.Equal("6", result.Data);

            addIn.DestroyObjectInstance((int)thisPtr.Data);
            // Once destroyed, the same id no longer resolves as a target.
            Assert.Throws<MiInvalidTargetException>(() => addIn.CallMethod("miadm", "TeltaTro.MelsaNex.Interop.ITeltaTro3", "Eval", args, result, thisPtr));

            // With IsNewUx off, the default manager returns -1 instead of an id; the flag is
            // restored since the fixture is shared.
            _host.Manager.IsNewUx = false;
            try
            {
                Assert.Equal(-1, _host.Manager.CreateObjectInstance(_host.Application));
            }
            finally
            {
                _host.Manager.IsNewUx = true;
            }
        }
    }
}
