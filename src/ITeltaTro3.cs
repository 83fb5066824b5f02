using System;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The host's application object, reached through the dispatch pointer it hands over.
    /// </summary>
    public interface ITeltaTro3
    {
        void Do(string command);

        string Eval(string expression);

        string Name { get; }

        string FullName { get; }

        string Version { get; }

        int LastErrorCode { get; }

        string LastErrorMessage { get; }

        /// <summary>
        /// Takes a window into the host's dock manager and returns its IDockWindow.
        /// </summary>
        object RegisterDockWindow(int hwnd, int domainId);

        void UnregisterDockWindow(IDockWindow dockWindow);

        void RegisterCallback(IntPtr callbackObject);

        void SetCallbackEvents(IntPtr callbackObject, int eventFlags);

        void UnregisterCallback(IntPtr callbackObject);
    }
}
