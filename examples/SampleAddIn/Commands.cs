using MelsaNex;
using TeltaTro.MelsaNex.Interop;

namespace SampleAddIn
{
    /// <summary>
    /// An example add-in: the host's script calls these through CallMethod.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Evaluates an expression in the application and prints the result there.
        /// </summary>
        public static string Evaluate(string expression)
        {
            TeltaTroApplication application = InteropServices.TeltaTroApplication;
            string result = application.Eval(expression);
            if (application.LastErrorCode != 0)
                return application.LastErrorMessage;

            application.Do("Print " + result);
            return result;
        }

        /// <summary>
        /// What the application reports about itself.
        /// </summary>
        public static string About()
        {
            TeltaTroApplication application = InteropServices.TeltaTroApplication;
            return string.Format("{0} {1}, new UI: {2}", application.Name, application.Version, RunTimeConditionalCodeInfo.NewUx);
        }

        /// <summary>
        /// Docks the window of the given handle with a title, reports it and hands it back.
        /// </summary>
        public static string ShowDocked(int hwnd, string title)
        {
            TeltaTroApplication application = InteropServices.TeltaTroApplication;
            DockWindow window = application.RegisterDockWindow(new System.IntPtr(hwnd));
            window.Title = title;
            window.Dock(DockPosition.Left, 300, 200);
            string report = string.Format("window {0}: {1}, docked {2}, {3}x{4}",
                window.id, window.Title, window.DockPosition, window.DockSizeCX, window.DockSizeCY);
            application.UnregisterDockWindow(window);
            return report;
        }
    }
}
