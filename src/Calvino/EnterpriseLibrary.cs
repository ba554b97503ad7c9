/*
 * Passes error e-mails on to VaultIntegrationProcessor.GlobalMethods, building the body from the
 * caller's text and the formatted exception, and reads the support address from configuration.
 */
using System;
using System.Configuration;

namespace Calvino.EnterpriseLibrary
{
    /// <summary>
    /// Error reports by e-mail, through the program's own report builder; sending never throws.
    /// </summary>
    public static class Email
    {
        public static void SendErrorEmail(Exception ex, string appName, string module, string extraInfo)
        {
            // The extra text comes first, then two line breaks, then the exception as
            // FormatErrorMessage writes it.
            SendErrorEmail(appName, module, extraInfo + "<br /><br />" + VaultIntegrationProcessor.GlobalMethods.FormatErrorMessage(ex));
        }

        public static void SendErrorEmail(Exception ex, string appName, string module, string method, string extraInfo)
        {
            // Module and method become one label, as "Import - Run".
            SendErrorEmail(ex, appName, module + " - " + method, extraInfo);
        }

        public static void SendErrorEmail(string appName, string module, string extraInfo)
        {
            VaultIntegrationProcessor.GlobalMethods.SendErrorEmail(appName, module, extraInfo);
        }
    }
}

namespace Calvino.EnterpriseLibrary
{
    public static class AppSettings
    {
        /// <summary>
        /// Null when the setting is absent.
        /// </summary>
        public static string SystemSupportEmail { get { return ConfigurationManager.AppSettings["SystemSupportEmail"]; } }
    }
}
