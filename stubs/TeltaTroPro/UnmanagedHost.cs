// Stands in for the host program's unmanaged side, which every domain's manager tells of new
// domains and of the assemblies loaded in them.
using System;
using System.Collections.Generic;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTroPro
{
    public class UnmanagedHost : MarshalByRefObject, IUnmanagedHost
    {
        /// <summary>Domain ids by owner domain id.</summary>
        public Dictionary<int, List<int>> Domains { get; } = new Dictionary<int, List<int>>();

        /// <summary>Assembly full names by domain id.</summary>
        public Dictionary<int, List<string>> Assemblies { get; } = new Dictionary<int, List<string>>();

        public void RegisterDomain(int ownerDomainId, int domainId)
        {
            Add(Domains, ownerDomainId, domainId);
        }

        public void RegisterAssembly(int domainId, string assemblyFullName)
        {
            Add(Assemblies, domainId, assemblyFullName);
        }

        private static void Add<T>(Dictionary<int, List<T>> lists, int key, T value)
        {
            List<T> list;
            if (!lists.TryGetValue(key, out list))
                lists[key] = list = new List<T>();
            list.Add(value);
        }
    }
}
