// Stands in for the host program: starts the runtime as the host does, runs one call from the
// host's script language in an add-in domain, and prints what it returns.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TeltaTro.MelsaNex.Interop;

namespace TeltaTroPro
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: mono TeltaTroPro.exe ASSEMBLY CLASS METHOD [ARGUMENT...]");
                return 2;
            }

            var application = new Application();
            var unmanagedHost = new UnmanagedHost();
            ProAppDomainManager manager = Host.StartDefaultDomain(AppDomain.CurrentDomain.SetupInformation, application, unmanagedHost, true);
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location) + Path.DirectorySeparatorChar;
            AppDomain addIn = Host.CreateAddInDomain(manager, "AddIn", folder, unmanagedHost);

            var returnArg = new SimpleArg { ParamType = MbParamType.RefPtr };
            try
            {
                ((ProAppDomainManager)addIn.DomainManager).CallMethod(args[0], args[1], args[2],
                    args.Skip(3).Select(ToArg).ToArray(), returnArg, null);
            }
            catch (MiException ex)
            {
                Console.Error.WriteLine("{0}: {1}", ex.GetType().Name, ex.Message);
                return 1;
            }
            Console.WriteLine(returnArg.Data);
            return 0;
        }

        /// <summary>
        /// A whole number is an Integer, a decimal number a Float, true or false a Logical, and
        /// anything else a String.
        /// </summary>
        private static Arg ToArg(string text)
        {
            int whole;
            double number;
            bool logical;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
                return new SimpleArg { ParamType = MbParamType.Integer, Data = whole };
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return new SimpleArg { ParamType = MbParamType.Float, Data = number };
            if (bool.TryParse(text, out logical))
                return new SimpleArg { ParamType = MbParamType.Logical, Data = logical };
            return new SimpleArg { ParamType = MbParamType.String, Data = text };
        }
    }
}
