/*
 * Sends an exception to Elmah for the current request, first wrapping it in a new exception that
 * carries the contextual message when one is given.
 */
using Elmah;
using System;
using System.Web;

namespace Torritix.Services.PHome.Web.Services.Logging
{
    public static class Logger
    {
        public static void LogError(Exception ex, string contextualMessage = null)
        {
            // Any failure while raising the signal is swallowed, so logging never throws back to
            // the caller.
            try
            {
                if (contextualMessage != null)
                {
                    ErrorSignal.FromCurrentContext().Raise(new Exception(contextualMessage, ex), HttpContext.Current);
                }
                else
                {
                    ErrorSignal.FromCurrentContext().Raise(ex, HttpContext.Current);
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
