// Stand-in for the SDK's error and console helpers (DRAVEVIO.Robotics.Dcl): ExceptionHelp, DclConsole and DclBase.
using System;
using System.Runtime.ExceptionServices;
using DRAVEVIO.Robotics.Dcl.Simulation;

namespace DRAVEVIO.Robotics.Dcl
{
    /// <summary>
    /// Reports errors with their place (source type and method) on standard error.
    /// </summary>
    public static class ExceptionHelp
    {
        /// <summary>Reports an error; does not throw.</summary>
        public static void GenerateException(object source, string method, Exception e)
        {
            Report("Error", source, method, e);
        }

        /// <summary>Reports a handled error; does not throw.</summary>
        public static void HandleException(object source, string method, Exception e)
        {
            Report("Handled", source, method, e);
        }

        /// <summary>Throws <paramref name="e"/> again, keeping its stack trace.</summary>
        public static void ReThrowException(object source, string method, GeneralException e)
        {
            ExceptionDispatchInfo.Capture(e).Throw();
        }

        public static void TraceHandledSystemExceptions(object source, string method, Exception e)
        {
            Report("Trace", source, method, e);
        }

        public static void TraceUnhandledSystemExceptions(object source, string method, Exception e)
        {
            Report("Unhandled", source, method, e);
        }

        private static void Report(string kind, object source, string method, Exception e)
        {
            string place = source as string;
            if (place == null)
            {
                place = source == null ? "?" : source.GetType().Name;
            }
            string error = e == null ? "(no exception)" : e.GetType().Name + ": " + e.Message;
            Console.Error.WriteLine("[{0}] {1}.{2}: {3}", kind, place, method, error);
        }
    }

    /// <summary>
    /// Console lines (standard output).
    /// </summary>
    public static class DclConsole
    {
        public static void WriteLine(string text)
        {
            Console.WriteLine(text);
        }

        public static void WriteLine(string format, object arg)
        {
            Console.WriteLine(format, arg);
        }
    }

    /// <summary>
    /// The controller's address; callers append "/RAPID/...", "/" and "/CONFIG/...".
    /// </summary>
    public static class DclBase
    {
        /// <summary>The controller URL without a trailing slash, e.g. "/ctrl".</summary>
        public static string ControllerUrl
        {
            get { return SimController.Current.ControllerUrl; }
        }
    }
}
