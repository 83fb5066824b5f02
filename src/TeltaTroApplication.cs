using System;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The core TeltaTro Pro application object.
    /// </summary>
    public partial class TeltaTroApplication
    {
        /// <summary>
        /// Every member of this class is a cross-domain call through this remoting proxy.
        /// </summary>
        private readonly TeltaTroApplicationProxy _teltatro;
        /// <summary>
        /// The callback object and its IDispatch pointer are created together on the first event
        /// subscription. Until then they are null and zero.
        /// </summary>
        private TeltaTroCallBack _teltatroCallback;
        private IntPtr _teltatroCallbackIDisp;

        /// <summary>
        /// The .NET thread ID for the thread that created this object.
        /// </summary>
        private readonly int _creationThreadId;
        
        internal TeltaTroApplication(TeltaTroApplicationProxy teltaTroApplicationProxy)
        {
            // Recorded so Dispose can tell whether it runs on the thread that created this object.
            _creationThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            _teltatro = teltaTroApplicationProxy;
        }

        /// <summary>
        /// Dispose of event handlers
        /// </summary>
        public void Dispose()
        {
            // If no handler was ever added, nothing was registered with the host and there is
            // nothing to unregister.
            if (_teltatroCallback != null)
            {
                // Remove the event handler subscription only if we are on the creation
                // thread, since this involves a cross-proces call.
                if (System.Threading.Thread.CurrentThread.ManagedThreadId == _creationThreadId) 
                {                    
                    // On any other thread the host registration is left in place. Only the local
                    // delegate stores below are cleared.
                    _teltatro.UnregisterCallback(_teltatroCallbackIDisp);                    
                }
            }

            // Remove delegate references
            _windowContentsChangedEventStore = null;
            // Cleared even when unregistering was skipped, so callbacks that still arrive find
            // empty stores and raise nothing.
            _statusBarTextChangedEventStore = null;
            _menuItemClickEventStore = null;
        }

        /// <summary>
        /// Executes a command in the TeltaTro Pro language.
        /// </summary>
        /// <param name="command">The command to be executed.</param>
        public void Do(string command)
        {
            // No error check follows. A caller that needs one reads LastErrorCode or
            // LastErrorMessage afterwards.
            _teltatro.Do(command);
        }

        /// <summary>
        /// Evaluates an TeltaTro Pro expression.
        /// </summary>
        /// <param name="expression">The expression to be evaluated.</param>
        /// <returns>The result of the expression.</returns>
        public string Eval(string expression)
        {
            return _teltatro.Eval(expression);
        }

        /// <summary>
        /// Gets the application name.
        /// </summary>
        public string Name
        {
            get
            {
                return _teltatro.Name;
            }
        }

        /// <summary>
        /// Gets the complete filepath.
        /// </summary>
        public string FullName
        {
            get
            {
                return _teltatro.FullName;
            }
        }

        /// <summary>
        /// Gets the application version.
        /// </summary>
        public string Version
        {
            get
            {
                return _teltatro.Version;
            }
        }

        /// <summary>
        /// Gets the last error encountered (0 if no error).
        /// </summary>
        public int LastErrorCode
        {
            get
            {
                return _teltatro.LastErrorCode;
            }
        }

        /// <summary>
        /// Gets the last error encountered as a string (empty string if no error).
        /// </summary>
        public string LastErrorMessage
        {
            get
            {
                return _teltatro.LastErrorMessage;
            }
        }

        /// <summary>
        /// Registers an external window with TeltaTro, so that it behaves like a standard TeltaTro window
        /// </summary>
        /// <param name="hwnd">The Windows handle to the window being registered.</param>
        /// <returns>The DockWindow object representing the object.</returns>
        /// <remarks>
        /// WARNING: Do not use this method on Map windows. <br />
        /// For all Map windows for ADMs running entirely in-process set the LOADTYPE="IN_PROCESS" attribute as explained in the MDL Reference for ApplicationDefinition <br />
        /// For all Map windows for ADMs running in a separate process BEHAVIOR = "ProAppDomain" attribute as explained in the MDL Reference for ApplicationDefinition
        /// </remarks>
        public DockWindow RegisterDockWindow(IntPtr hwnd)
        {
            // The current AppDomain id is passed with the handle. The proxy also keeps the
            // returned DockWindow in its list until it is unregistered.
            return _teltatro.RegisterDockWindow(hwnd, AppDomain.CurrentDomain.Id);
        }

        /// <summary>
        /// Unregisters a DockWindow from TeltaTro. 
        /// </summary>
        /// <param name="dockWindow">The DockWindow object to be unregistered.</param>
        /// <remarks>
        /// Although the window will continue to exist, it will no longer be seen by TeltaTro, and thus no longer accessible as a window.
        /// </remarks>
        public void UnregisterDockWindow(DockWindow dockWindow)
        {
            // Pass the same DockWindow object that RegisterDockWindow returned. The proxy removes
            // it by reference and gives its native object back to the host.
            _teltatro.UnregisterDockWindow(dockWindow);
        }
 
    }
}
