using System;

/// <summary>
/// The Interop namespace provides types that facilitate client connectivity with .NET assemblies
/// </summary>
namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// Provide access to fundamental TeltaTro Pro functionality
    /// </summary>
    public class InteropServices
    {
        /// <summary>
        /// Cached after the first successful build. While the domain manager is not a
        /// ProAppDomainManager it stays null, and every read tries again.
        /// </summary>
        private static TeltaTroApplication _teltatroApplication;

        /// <summary>
        /// The core TeltaTro Pro application object.  This will be null if the project does 
        /// not have BEHAVIOR="ProAppDomain" set on class declarations below &lt;ApplicationDefinitions&gt; .
        /// </summary>
        public static TeltaTroApplication TeltaTroApplication
        {
            get
            {
                if (_teltatroApplication == null)
                {
                    // The as-cast yields null for any other kind of domain manager, and the
                    // property then returns null.
                    ProAppDomainManager domManager = AppDomain.CurrentDomain.DomainManager as ProAppDomainManager;
                    if (domManager != null)
                    {
                        _teltatroApplication = new TeltaTroApplication(domManager.TeltaTroApplicationProxy);
                    }
                }
                return _teltatroApplication;
            }
        }

        /// <summary>
        /// Get the raw IDisp pointer to the TeltaTro Pro Application object.  This will be IntPtr.Zero if the project does 
        /// not have BEHAVIOR="ProAppDomain" set on class declarations below &lt;ApplicationDefinitions&gt; .
        /// </summary>
        public static IntPtr ProDispatchPtr
        {
            get
            {
                ProAppDomainManager domManager = AppDomain.CurrentDomain.DomainManager as ProAppDomainManager;
                if (domManager == null)
                {
                    return IntPtr.Zero;
                }

                // Returns the stored pointer as is. This getter adds no COM reference, so callers
                // must not release it.
                return domManager.Dispatch;
            }
        }
    }
}
