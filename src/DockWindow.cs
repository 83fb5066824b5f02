using System;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The object used to wrap up the native implementation of the Dock Manager
    /// </summary>
    public class DockWindow : MarshalByRefObject
    {
        /// <summary>
        /// This constructor is intentionally not public.  The objects should be created by the DockManger respository
        /// </summary>
        /// <param name="dockWindow">The underlying markshal by ref COM object</param>
        internal DockWindow(IDockWindow dockWindow)
        {
            // The wrapper keeps the native object for its whole life. Every member below forwards
            // to it and, except id, then checks the native error code.
            InternalDockWindow = dockWindow;
        }

        /// <summary>
        /// Gets a unique ID for the DockWindow.
        /// </summary>
        public int id
        {
            get
            {
                // id never calls CheckForErrors, and CheckForErrors reads id to build its
                // exceptions. Adding a check here would recurse whenever an error code is set.
                return InternalDockWindow.id;
            }
        }

        /// <summary>
        /// The title of the DockWindow
        /// </summary>
        public string Title
        {
            get
            {
                // The value is read before the check, so a call that sets a known dock-system
                // error code throws instead of returning a value.
                string ret = InternalDockWindow.Title;
                CheckForErrors();
                return ret;
            }
            set
            {
                // The error check must follow the call, because it reads the error code that this
                // call left behind.
                InternalDockWindow.Title = value;
                CheckForErrors();
            }
        }

        /// <summary>
        /// Determines if the window is accessable whether or not it is visible
        /// </summary>
        public bool Pinned
        {
            get
            {
                bool ret = InternalDockWindow.Pinned;
                CheckForErrors();
                return ret;
            }
        }

        /// <summary>
        /// Pin the window (the same as the user clicking the pin on the side)
        /// </summary>
        public void Pin()
        {
            InternalDockWindow.Pin();
            CheckForErrors();
        }

        /// <summary>
        /// Close this window.  It may remain useful if others are sharing them.
        /// </summary>
        public void Close()
        {
            InternalDockWindow.Close();
            CheckForErrors();
        }

        /// <summary>
        /// Whether the DockWindow is currently closed.
        /// </summary>
        public bool Closed
        {
            get
            {
                bool ret = InternalDockWindow.Closed;
                CheckForErrors();
                return ret;
            }
        }

        /// <summary>
        /// Whether the DockWindow is currently floating
        /// </summary>
        public bool Floating
        {
            get
            {
                bool ret = InternalDockWindow.Floating;
                CheckForErrors();
                return ret;
            }
        }

        /// <summary>
        /// Activates a window, bringing it to the front and giving it focus.
        /// </summary>
        /// <remarks>
        /// If another window is currently activated, then this may cause UI flicker.
        /// </remarks>
        public void Activate()
        {
            InternalDockWindow.Activate();
            CheckForErrors();
        }
        
        /// <summary>
        /// Whether the DockWindow is currently the active (on-top) window.
        /// </summary>
        public bool Active
        {
            get
            {
                bool ret = InternalDockWindow.Active;
                CheckForErrors();
                return ret;
            }
        }
            
        /// <summary>
        /// Docks the DockWindow.
        /// </summary>
        /// <param name="dockPosition">The position to dock the window.</param>
        /// <param name="cx">The width of the window when it is docked (in screen pixels).</param>
        /// <param name="cy">The height of the window when it is docked (in screen pixels).</param>
        /// <remarks>
        /// cx and cy are ignored in edits to the sizes made by the user.  They are transient settings to start the process off.
        /// </remarks>
        public void Dock(DockPosition dockPosition, int cx, int cy)
        {
            InternalDockWindow.Dock(dockPosition, cx, cy);
            CheckForErrors();
        }

        /// <summary>
        /// Toggles or sets the DockWindow to be floating, and then moves it to the specified location and size.
        /// </summary>
        /// <param name="left">The leftmost position in screen coordinates.</param>
        /// <param name="top">The topmost position in screen coordinates.</param>
        /// <param name="right">The rightmost position in screen coordinates.</param>
        /// <param name="bottom">The bottommost position in screen coordinates.</param>
        /// <remarks>
        /// left, top, right, and bottom are ignored in edits made to the size by the user.  They are transientl settings to start the process off.
        /// </remarks>
        public void Float(int left, int top, int right, int bottom)
        {
            InternalDockWindow.Float(left, top, right, bottom);
            CheckForErrors();
        }

        /// <summary>
        /// The currently docked position
        /// </summary>
        public DockPosition DockPosition
        {
            get
            {
                DockPosition ret = InternalDockWindow.DockPosition;
                CheckForErrors();
                return ret;
            }
        }

        /// <summary>
        /// Determines how wide this window gets when docked the next time
        /// </summary>
        public int DockSizeCX
        {
            get
            {
                int ret = InternalDockWindow.DockSizeCX;
                CheckForErrors();
                return ret;
            }
        }

        /// <summary>
        /// Determines how big this window gets when docked the next time
        /// </summary>
        public int DockSizeCY
        {
            get
            {
                int ret = InternalDockWindow.DockSizeCY;
                CheckForErrors();
                return ret;
            }
        }

        /// <summary>
        /// The current position of the DockWindow in screen pixels.
        /// </summary>
        /// <param name="left">The leftmost position in screen coordinates.</param>
        /// <param name="top">The topmost position in screen coordinates.</param>
        /// <param name="right">The rightmost position in screen coordinates.</param>
        /// <param name="bottom">The bottommost position in screen coordinates.</param>
        public void FloatSize(ref int left, ref int top, ref int right, ref int bottom)
        {
            // The host fills all four values as out parameters. Whatever the caller passes in is
            // overwritten and never reaches the host.
            InternalDockWindow.FloatSize(out left, out top, out right, out bottom);
            CheckForErrors();
        }

        /// <summary>
        /// This line and the associated one above make sure that the object
        /// does not die after a while by indicating that it's lifetime is
        /// infinite
        /// </summary>
        /// <returns>Always null</returns>
        public override System.Object InitializeLifetimeService()
        {
            // Returning null gives this remoting object an infinite lease, so it is not
            // disconnected while a module still holds it across the domain boundary.
            return null;
        }

        /// <summary>
        /// Internal so the proxy can hand the native object back to the host on unregister. The
        /// private setter means only the constructor assigns it.
        /// </summary>
        internal IDockWindow InternalDockWindow
        {
            get;
            private set;
        }

        /// <summary>
        /// Maps the native LastErrorCode to a managed exception. Only codes 1721 to 1725 throw. Any
        /// other value, including zero, returns silently.
        /// </summary>
        private void CheckForErrors()
        {
            const int ERR_MI_DOCKSYSTEM_CREATE_WINDOW_FAILED = 1724;
            const int ERR_DOCKSYSTEM_INITIALIZATION_FAILED = 1723;
            const int ERR_DOCKSYSTEM_INVALID_WINDOW = 1721;
            const int ERR_DOCKSYSTEM_NOT_INITIALIZED = 1722;
            const int ERR_DOCKSYSTEM_UNKNOWN_ERROR = 1725;

            switch (InternalDockWindow.LastErrorCode)
            {
                case ERR_MI_DOCKSYSTEM_CREATE_WINDOW_FAILED:
                    // Only the create-window and invalid-window exceptions carry this window's id.
                    // The other three carry no data.
                    throw new MiDockSystemCreateWindowException(this.id);
                case ERR_DOCKSYSTEM_INITIALIZATION_FAILED:
                    throw new MiDockSystemInitializationException();
                case ERR_DOCKSYSTEM_INVALID_WINDOW:
                    throw new MiDockSystemInvalidWindowException(this.id);
                case ERR_DOCKSYSTEM_NOT_INITIALIZED:
                    throw new MiDockSystemNotInitializedException();
                case ERR_DOCKSYSTEM_UNKNOWN_ERROR:
                    throw new MiDockSystemUnknownException();
                default:
                    break;
            }
        }
    }
}
