using System;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// What the host calls on each domain's manager once the runtime has handed it over.
    /// </summary>
    public interface IManagedHost
    {
        void SetUnmanagedHost(IUnmanagedHost host);

        void SetIDispatch(IntPtr iDisp);
    }

    /// <summary>
    /// The host's side, told of each domain and of each assembly loaded in it.
    /// </summary>
    public interface IUnmanagedHost
    {
        void RegisterDomain(int ownerDomainId, int domainId);

        void RegisterAssembly(int domainId, string assemblyFullName);
    }
}
