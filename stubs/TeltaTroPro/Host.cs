// Stands in for the host program and for the part of the runtime that Mono lacks: Mono never
// creates an AppDomainManager, so this creates one for each domain and hands it to the host.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Policy;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTroPro
{
    internal static class Host
    {
        /// <summary>
        /// Sets up the default domain's manager and hands it the host and the application object.
        /// </summary>
        internal static ProAppDomainManager StartDefaultDomain(AppDomainSetup setup, Application application,
            IUnmanagedHost unmanagedHost, bool newUx)
        {
            ProAppDomainManager manager = InstallManager(setup);
            manager.IsNewUx = newUx;
            manager.TeltaTroApplicationInstance = application;
            IManagedHost managedHost = manager;
            managedHost.SetUnmanagedHost(unmanagedHost);
            managedHost.SetIDispatch(Marshal.GetIDispatchForObject(application));
            return manager;
        }

        /// <summary>
        /// Creates an add-in domain through the default domain's manager.
        /// </summary>
        internal static AppDomain CreateAddInDomain(ProAppDomainManager manager, string friendlyName,
            string applicationBase, IUnmanagedHost unmanagedHost)
        {
            var setup = new AppDomainSetup { ApplicationBase = applicationBase, AppDomainInitializer = InitializeAddInDomain };
            AppDomain domain = manager.CreateDomain(friendlyName, new Evidence(), setup);
            ((IManagedHost)domain.DomainManager).SetUnmanagedHost(unmanagedHost);
            return domain;
        }

        /// <summary>
        /// Runs inside the new domain before CreateDomain goes on.
        /// </summary>
        private static void InitializeAddInDomain(string[] args)
        {
            InstallManager(AppDomain.CurrentDomain.SetupInformation);
        }

        private static ProAppDomainManager InstallManager(AppDomainSetup setup)
        {
            var manager = new ProAppDomainManager();
            typeof(AppDomain).GetField("_domain_manager", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(AppDomain.CurrentDomain, manager);
            manager.InitializeNewDomain(setup);
            return manager;
        }
    }
}
