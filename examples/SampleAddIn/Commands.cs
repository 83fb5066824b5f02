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
    }
}
