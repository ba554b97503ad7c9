/*
 * Holds static helpers shared by the processor: two SMTP senders for notification email, a check
 * of the Environment app setting, normalisers for database strings and Y/N flags, an
 * exception-message formatter for HTML email bodies, and a file-extension extractor. The helpers
 * share no state and each can be called on its own. Both email senders catch send failures and
 * return the outcome as text instead of throwing, so callers must read the returned string to
 * learn whether mail went out.
 */
using System;
using System.Configuration;
using System.Net.Mail;
using System.Collections.Specialized;
using System.Text;
using Calvino.IntegrationLibrary;

namespace VaultIntegrationProcessor
{
    static class GlobalMethods
    {
        /// <summary>
        /// Sends a fixed test message from the given sender to the given recipient with a
        /// default-constructed SmtpClient; the subject, host, username and password arguments are
        /// not read. Returns one line saying either that no error occurred or giving the full
        /// exception text.
        /// </summary>
        public static string SendErrorEmail(string to, string from, string subject, string host, string username, string password)
        {
            StringBuilder sbResults = new StringBuilder();
            MailMessage msg = new MailMessage(from, to, "Test Email - SQL Server", "Test Email from Vault IntegrationProcesser/SQL Server");
            SmtpClient client = new SmtpClient();

            try
            {
                client.Send(msg);
                sbResults.AppendLine("Button Email - No errors");
            }
            catch (Exception ex)
            {
                sbResults.AppendLine("Butotn Email - Errors: " + ex.ToString());
            }
            // Disposal sits after the try/catch, which catches every exception, so client and
            // message are released whether or not the send failed.
            client.Dispose();
            msg.Dispose();
            return sbResults.ToString();
        }

        /// <summary>
        /// Builds an HTML body naming the application, module and extra information, sends it, and
        /// returns "worked" on success or the exception text on any failure in building or sending.
        /// </summary>
        public static string SendErrorEmail(string applicationName, string module = "", string extraInfo = "")
        {
            if (!string.IsNullOrEmpty(applicationName))
            {
                switch (applicationName)
                {
                    case "VendorProcessor":
                    case "MarketplaceProcessor":
                    case "CalvinoProcessor":
                        string fromEmail = applicationName + "@mail.example";
                        string toEmail = applicationName + "Errors@mail.example";
                        break;
                    case "VaultWeb":
                        string vaultWebToEmail = applicationName + "@mail.example";
                        break;
                }
            }

            try
            {
                // An empty module gives the subject "IntegrationLibrary -  Error", with two
                // spaces.
                string subjectLine = "IntegrationLibrary - " + module + " Error";
                StringBuilder sbContent = new StringBuilder("");

                sbContent.AppendLine("<font face='Tahoma' size='1'>");
                sbContent.AppendLine("<font color='red'><b>An error has occurred in the following ");
                sbContent.AppendLine("CALVINO application</b></font><br><br>");
                sbContent.AppendLine("<b>Application Name:</b> " + applicationName + " <br>");
                sbContent.AppendLine("<b>Module:</b> " + module + "<br><br>");
                sbContent.AppendLine("<b>Additional Information:</b><br>");
                // Appending the closing tag to extraInfo closes the Tahoma font tag opened at the
                // start of the body.
                sbContent.AppendLine(extraInfo += "</font>");

                using MailMessage mm = new MailMessage();
                mm.Subject = subjectLine;
                mm.Body = sbContent.ToString();
                mm.IsBodyHtml = true;
                mm.To.Add("processor@mail.example");
                mm.From = new MailAddress("processor@mail.example");
                // The using statement disposes the client right after the send; the message is
                // disposed when the method's scope ends.
                using (SmtpClient client = new SmtpClient())
                    client.Send(mm);

                return "worked";

            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Compares the Environment app setting with PROD, ignoring case, so "prod" and "Prod" also
        /// count; a missing setting is read as empty and gives false.
        /// </summary>
        public static bool EnvironmentIsProd()
        {
            NameValueCollection appSettings = ConfigurationManager.GetSection("appSettings") as NameValueCollection;
            string env = appSettings.Get("Environment") ?? string.Empty;

            if (env.ToUpper() == "PROD")
                return true;
            else
                return false;

        }

        /// <summary>
        /// Null stays null, whitespace-only becomes null, and anything else is trimmed: "  abc "
        /// becomes "abc" and "   " becomes null.
        /// </summary>
        public static string FormatStringForDatabase(string value)
        {
            if (value == null)
                return value;

            if (value.Trim() == string.Empty)
                return null;
            else
                return value.Trim();
        }

        /// <summary>
        /// Y or 1 gives true and N or 0 gives false, with Y and N matched in any case; any other
        /// text returns paramDefault. paramValue must not be null, since ToUpper is called on it.
        /// </summary>
        public static bool ReturnStringAsBoolean(string paramValue, bool paramDefault = false)
        {
            bool returnVal = paramDefault;

            switch (paramValue.ToUpper())
            {
                case "Y":
                    returnVal = true;
                    break;
                case "1":
                    returnVal = true;
                    break;
                case "N":
                    returnVal = false;
                    break;
                case "0":
                    returnVal = false;
                    break;
            }

            return returnVal;
        }

        /// <summary>
        /// Extension method that keeps the short message, unless the message points to an inner
        /// exception; then it returns the full ToString text, which includes inner exceptions and
        /// the stack trace, preceded by two HTML line breaks for use in an email body.
        /// </summary>
        public static string FormatErrorMessage(this Exception paramEx)
        {
            string errMsg = paramEx.Message;
            if (paramEx.Message.Contains("See the inner exception for details."))
            {
                errMsg = "<br /><br />" + paramEx.ToString();
            }
            return errMsg;
        }

        /// <summary>
        /// Returns everything from the first dot on, dot included, so "archive.tar.gz" gives
        /// ".tar.gz" and a name without a dot gives an empty string.
        /// </summary>
        public static string ReturnFileExtension(string paramFileName)
        {
            string returnVal = string.Empty;

            int index = paramFileName.IndexOf(".");
            if (index != -1)
            { 
                returnVal = paramFileName.Substring(index);
            }

            return returnVal;
        }

    }
}
