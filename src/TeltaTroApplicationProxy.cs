using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// A TeltaTroApplication proxy object
    /// </summary>
    internal class TeltaTroApplicationProxy : MarshalByRefObject
    {
        private readonly ITeltaTro3 _teltatro;
        private readonly List<DockWindow> _dockWindows;

        public TeltaTroApplicationProxy(IntPtr idisp)
        {
            // Wraps the raw pointer in a runtime callable wrapper. Once ReleaseComObject in
            // Dispose drops its count to zero, every member here throws.
            _teltatro = (ITeltaTro3)Marshal.GetObjectForIUnknown(idisp);
            // Holds each registered DockWindow until UnregisterDockWindow removes it.
            _dockWindows = new List<DockWindow>();
        }

        public void Dispose()
        {
            Marshal.ReleaseComObject(_teltatro);
        }

        public void Do(string command)
        {
            _teltatro.Do(command);
        }

        public string Eval(string expression)
        {
            return _teltatro.Eval(expression);
        }

        public string Name
        {
            get
            {
                return _teltatro.Name;
            }
        }

        public string FullName
        {
            get
            {
                return _teltatro.FullName;
            }
        }

        public string Version
        {
            get
            {
                return _teltatro.Version;
            }
        }

        public int LastErrorCode
        {
            get
            {
                return _teltatro.LastErrorCode;
            }
        }

        public string LastErrorMessage
        {
            get
            {
                return _teltatro.LastErrorMessage;
            }
        }

        public DockWindow RegisterDockWindow(IntPtr hwnd, int domainId)
        {
            // ToInt32 throws OverflowException if the handle does not fit in 32 bits, because the
            // host takes the handle as an int.
            IDockWindow internalDockWindow = (IDockWindow)_teltatro.RegisterDockWindow(hwnd.ToInt32(), domainId);
            DockWindow dockWindow = new DockWindow(internalDockWindow);
            _dockWindows.Add(dockWindow);
            return dockWindow;
        }

        public void UnregisterDockWindow(DockWindow dockWindow)
        {
            // DockWindow does not override Equals, so removal is by reference. A window not in the
            // list is skipped silently, and the host is still asked to unregister it.
            _dockWindows.Remove(dockWindow);
            IDockWindow internalWindow = dockWindow.InternalDockWindow;
            _teltatro.UnregisterDockWindow(internalWindow);
        }

        // This line and the associated one above make sure that the object
        // does not die after a while by indicating that it's lifetime is
        // infinite
        /// <summary>
        /// InitializeLifetimeService
        /// </summary>
        /// <returns>null</returns>
        public override System.Object InitializeLifetimeService()
        {
            // An infinite lease keeps the proxy alive for as long as the module's domain holds it.
            return null;
        }
        #region callback functionality

        /// <summary>
        /// Pass the callback object through __MI_RegisterCallback
        /// </summary>
        /// <param name="callbackobject">The managed code implementation of ITeltaTroCallback, cast to an IDISP.</param>
        public void RegisterCallback(IntPtr callbackobject)
        {
            // The pointer is the IDispatch built by GetIDispatchForObjectInContext in
            // TeltaTroApplication.
            _teltatro.RegisterCallback(callbackobject);
        }

        /// <summary>
        /// Creates the connection points with TeltaTro Pro for the specified callback events.
        /// </summary>
        /// <param name="callbackobject">The callback object, as registered with __MI_RegisterCallback</param>
        /// <param name="eventFlags">A bitwise combination of the CallbackEvents to subscribe to.</param>
        public void SetCallbackEvents(IntPtr callbackobject, int eventFlags)
        {
            // eventFlags is a CallbackEvents bit mask. It replaces the previous set rather than
            // adding to it.
            _teltatro.SetCallbackEvents(callbackobject, eventFlags);
        }

        /// <summary>
        /// Unregister callback object
        /// </summary>
        /// <param name="callbackobject">The callback object, as registered with __MI_RegisterCallback</param>
        public void UnregisterCallback(IntPtr callbackobject)
        {
            _teltatro.UnregisterCallback(callbackobject);
        }
        #endregion
    }
}
