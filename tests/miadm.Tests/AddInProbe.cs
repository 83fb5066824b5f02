/*
 * Each method drives the host's application object through TeltaTroApplication and flattens what
 * it sees into one string, with | between groups and commas within them, so that one return value
 * carries every result back out of the add-in domain.
 */
using System;
using MelsaNex;

namespace TeltaTro.MelsaNex.Interop.Tests
{
    // Runs in the add-in domain, called through CallMethod, and reports what an add-in sees.
    public static class AddInProbe
    {
        public static string Application()
        {
            TeltaTroApplication app = InteropServices.TeltaTroApplication;
            // "1+2" should evaluate and "1+" should fail. The failing Eval is the last call before
            // the error state is read, so LastErrorCode shows its error, and only whether the
            // message is non-empty is reported.
            string sum = app.Eval("1+2");
            app.Do("Print " + sum);
            string bad = app.Eval("1+");
            return string.Join("|", sum, app.Name, app.FullName, app.Version, bad, app.LastErrorCode,
                app.LastErrorMessage != "", InteropServices.ProDispatchPtr, RunTimeConditionalCodeInfo.NewUx, AppDomain.CurrentDomain.Id);
        }

        public static string DockWindows()
        {
            TeltaTroApplication app = InteropServices.TeltaTroApplication;
            // other is registered and activated first, so the Active pair shows that activating
            // window clears other, and the last part shows how ids step between registrations.
            DockWindow other = app.RegisterDockWindow(new IntPtr(11)), window = app.RegisterDockWindow(new IntPtr(12));
            window.Title = "Layers";
            window.Dock(DockPosition.Right, 200, 300);
            string docked = string.Join(",", window.Title, window.DockPosition, window.DockSizeCX, window.DockSizeCY, window.Floating);
            window.Float(10, 20, 110, 220);
            int left = 0, top = 0, right = 0, bottom = 0;
            window.FloatSize(ref left, ref top, ref right, ref bottom);
            other.Activate();
            window.Pin();
            window.Activate();
            window.Close();
            // Everything is read before either window is unregistered, because calls on an
            // unregistered window report an invalid window.
            string state = string.Join(",", window.Floating, left, top, right, bottom, window.Pinned, window.Active, other.Active, window.Closed);
            app.UnregisterDockWindow(window);
            app.UnregisterDockWindow(other);
            return docked + "|" + state + "|" + (window.id - other.id);
        }

        public static string DockWindowErrors()
        {
            TeltaTroApplication app = InteropServices.TeltaTroApplication;
            // dropped is unregistered before use and failed has a zero handle, so each call should
            // throw its own exception type. report gains True only when the exception carries that
            // window's id.
            DockWindow dropped = app.RegisterDockWindow(new IntPtr(13)), failed = app.RegisterDockWindow(IntPtr.Zero);
            app.UnregisterDockWindow(dropped);
            string report = "";
            try { dropped.Pin(); }
            catch (MiDockSystemInvalidWindowException ex) { report += ex.Id == dropped.id; }
            try { failed.Title = "x"; }
            catch (MiDockSystemCreateWindowException ex) { report += "," + (ex.Id == failed.id); }
            app.UnregisterDockWindow(failed);
            return report;
        }
    }
}
