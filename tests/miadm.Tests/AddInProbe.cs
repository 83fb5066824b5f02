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
            string sum = app.Eval("1+2");
            app.Do("Print " + sum);
            string bad = app.Eval("1+");
            return string.Join("|", sum, app.Name, app.FullName, app.Version, bad, app.LastErrorCode,
                app.LastErrorMessage != "", InteropServices.ProDispatchPtr, RunTimeConditionalCodeInfo.NewUx, AppDomain.CurrentDomain.Id);
        }
    }
}
