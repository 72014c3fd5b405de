// Stand-in for ELMAH (Error Logging Modules and Handlers for ASP.NET), which no registry here serves.
// Only the members SQLdm Mobile calls: signalling an error from a request or the application, and the
// application's error log. Errors are written to standard error (the host's log).
using System;
using System.Web;

namespace Elmah
{
    /// <summary>An error as logged: the exception, when and where it happened.</summary>
    public class Error
    {
        public Error(Exception e, HttpContext context)
        {
            Exception = e;
            Time = DateTime.Now;
            try { Url = context?.Request.Url.ToString(); } catch (HttpException) { }
        }

        public Exception Exception { get; }
        public DateTime Time { get; }
        public string Url { get; }
    }

    /// <summary>The application's error log: one per application.</summary>
    public class ErrorLog
    {
        static readonly ErrorLog log = new ErrorLog();

        public static ErrorLog GetDefault(HttpContext context) => log;

        public void Log(Error error)
        {
            Console.Error.WriteLine("{0:u} {1} {2}", error.Time, error.Url, error.Exception);
        }
    }

    /// <summary>Raises errors to the log of the application they happen in.</summary>
    public class ErrorSignal
    {
        public static ErrorSignal FromCurrentContext() => FromContext(HttpContext.Current);

        public static ErrorSignal FromContext(HttpContext context) => new ErrorSignal();

        public static ErrorSignal Get(HttpApplication application) => new ErrorSignal();

        public void Raise(Exception e) => Raise(e, HttpContext.Current);

        public void Raise(Exception e, HttpContext context) => ErrorLog.GetDefault(context).Log(new Error(e, context));
    }

    /// <summary>The elmah/errorFilter configuration section: the test that excludes errors from the log.</summary>
    public class ErrorFilterConfiguration
    {
        public IAssertion Assertion { get; set; }
    }

    public interface IAssertion
    {
        bool Test(object context);
    }

    public class ErrorFilterModule
    {
        /// <summary>What a filter's assertion is tested against.</summary>
        public class AssertionHelperContext
        {
            public AssertionHelperContext(Exception e, object context)
            {
                Exception = e;
                Context = context;
            }

            public Exception Exception { get; }
            public object Context { get; }
        }
    }
}
