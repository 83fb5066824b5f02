// Stands in for the host program's application object (ITeltaTro3): commands go to the console,
// as to the host's message window, and expressions are worked out by DataTable.Compute.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTroPro
{
    public class Application : MarshalByRefObject, ITeltaTro3
    {
        private const int EvalFailed = 1;
        private static readonly AssemblyName OwnName = typeof(Application).Assembly.GetName();
        private readonly Dictionary<IntPtr, int> _callbacks = new Dictionary<IntPtr, int>();
        private readonly List<HostDockWindow> _dockWindows = new List<HostDockWindow>();
        private int _lastDockWindowId;

        public void Do(string command)
        {
            Console.WriteLine(command);
            SetLastError(0, "");
        }

        public string Eval(string expression)
        {
            try
            {
                string result = Convert.ToString(new DataTable().Compute(expression, null), CultureInfo.InvariantCulture);
                SetLastError(0, "");
                return result;
            }
            catch (Exception ex)
            {
                SetLastError(EvalFailed, ex.Message);
                return "";
            }
        }

        public string Name { get { return OwnName.Name; } }

        public string FullName { get { return typeof(Application).Assembly.Location; } }

        public string Version { get { return OwnName.Version.ToString(); } }

        public int LastErrorCode { get; private set; }

        public string LastErrorMessage { get; private set; } = "";

        /// <summary>The dock windows registered and not yet unregistered.</summary>
        public IEnumerable<HostDockWindow> DockWindows { get { return _dockWindows; } }

        public object RegisterDockWindow(int hwnd, int domainId)
        {
            var dockWindow = new HostDockWindow(this, ++_lastDockWindowId, hwnd, domainId);
            _dockWindows.Add(dockWindow);
            return dockWindow;
        }

        public void UnregisterDockWindow(IDockWindow dockWindow)
        {
            _dockWindows.Remove((HostDockWindow)dockWindow);
        }

        public void RegisterCallback(IntPtr callbackObject)
        {
            _callbacks[callbackObject] = (int)CallbackEvents.None;
        }

        public void SetCallbackEvents(IntPtr callbackObject, int eventFlags)
        {
            _callbacks[callbackObject] = eventFlags;
        }

        public void UnregisterCallback(IntPtr callbackObject)
        {
            _callbacks.Remove(callbackObject);
        }

        private void SetLastError(int code, string message)
        {
            LastErrorCode = code;
            LastErrorMessage = message;
        }
    }
}
