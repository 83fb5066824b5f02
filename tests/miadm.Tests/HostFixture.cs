using System;
using System.IO;
using TeltaTroPro;
using Xunit;

namespace TeltaTro.MelsaNex.Interop.Tests
{
    /// <summary>
    /// The default domain started as the stand-in host starts it, once for the test run, with one
    /// add-in domain whose ApplicationBase is the test's folder.
    /// </summary>
    public class HostFixture
    {
        public readonly Application Application = new Application();
        public readonly UnmanagedHost UnmanagedHost = new UnmanagedHost();
        public readonly AppDomainSetup Setup;
        internal readonly ProAppDomainManager Manager;
        public readonly AppDomain AddIn;

        public HostFixture()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Setup = new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = Path.Combine(folder, "existing.config") };
            File.WriteAllText(Setup.ConfigurationFile, "<configuration><appSettings><add key=\"kept\" value=\"1\"/></appSettings></configuration>");
            Manager = Host.StartDefaultDomain(Setup, Application, UnmanagedHost, true);
            AddIn = Host.CreateAddInDomain(Manager, "AddIn", folder, UnmanagedHost);
        }

        internal ProAppDomainManager AddInManager { get { return (ProAppDomainManager)AddIn.DomainManager; } }

        /// <summary>Calls a static method of the test assembly in the add-in domain.</summary>
        internal object CallInAddIn(string className, string method, params Arg[] args)
        {
            SimpleArg ret = CallMethodTests.Simple(MbParamType.RefPtr);
            AddInManager.CallMethod("miadm.Tests", "TeltaTro.MelsaNex.Interop.Tests." + className, method, args, ret, null);
            return ret.Data;
        }
    }

    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture> { }
}
