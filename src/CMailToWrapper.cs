/*
 * Builds a mailto URL from three recipient lists, a subject and a body, and opens it through
 * Process.Start. Recipients accumulate through the Add methods until ResetRecipients is called,
 * and MailTo reads the lists without clearing them. Failures, including an overlong URL, are
 * traced and reported as a false return rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Allador.Diagnostics;
using Allador.Windows.Properties;

namespace Allador.Windows
{
    public class CMailToWrapper
    {
        private List<String> m_toAdresses;
        private List<String> m_ccAdresses;
        private List<String> m_bccAdresses;

        public CMailToWrapper()
        {
            AllocRecipients();
        }

        public void ResetRecipients()
        {
            AllocRecipients();
        }

        /// <summary>
        /// Replaces the lists instead of clearing them, so the constructor and ResetRecipients both
        /// leave all three empty.
        /// </summary>
        private void AllocRecipients()
        {
            m_toAdresses = new List<string>();
            m_ccAdresses = new List<string>();
            m_bccAdresses = new List<string>();
        }

        public void AddRecipientTo(String sEmailAddress)
        {
            m_toAdresses.Add(sEmailAddress.Trim());
        }

        public void AddRecipientCc(String sEmailAddress)
        {
            m_ccAdresses.Add(sEmailAddress.Trim());
        }

        public void AddRecipientBcc(String sEmailAddress)
        {
            m_bccAdresses.Add(sEmailAddress.Trim());
        }

        public Boolean MailTo(String sSubject, String sBody)
        {
            Boolean bResult = false;
            String addresses = ListToString(m_toAdresses, ";");
            String addressesCc = ListToString(m_ccAdresses, ";");
            String addressesBcc = ListToString(m_bccAdresses, ";");

            // Only the body and subject are percent-escaped; addresses are inserted as given.
            sBody = Uri.EscapeDataString(sBody);

            // Each optional part starts with '&', and the first one is turned into '?' below, e.g.
            // "mailto:a&subject=Hi" becomes "mailto:a?subject=Hi".
            String mailTo = "mailto:";
            mailTo += addresses;
            mailTo += addressesCc != String.Empty ? "&cc=" + addressesCc : String.Empty;
            mailTo += addressesBcc != String.Empty ? "&bcc=" + addressesBcc : String.Empty;
            mailTo += sSubject != String.Empty ? "&subject=" + Uri.EscapeDataString(sSubject ?? String.Empty) : String.Empty;
            mailTo += sBody != String.Empty ? "&body=" + sBody : String.Empty;

            // "&" are not valid in a mailto, so the first & shall be replaced with ?
            int firstIdx = mailTo.IndexOf('&');
            if (firstIdx > -1)
            {
                StringBuilder mailToBuilder = new StringBuilder(mailTo);
                mailToBuilder[firstIdx] = '?';
                mailTo = mailToBuilder.ToString();
            }

            try
            {
                // a mailto cannot exceed 2080 chars. If it exceeds, nothing happens, so we check.
                if (mailTo.Length <= 2080)
                {
                    System.Diagnostics.Process.Start(mailTo);
                    bResult = true;
                }
                else
                {
                    // This throw lands in the catch below, so an overlong URL is traced like a
                    // launch failure and the method returns false.
                    throw new ArgumentOutOfRangeException(Resources.IDS_MAILTO_COMMAND_TOO_LONG_ERROR);
                }
            }
            catch (Exception e)
            {
                CTrace.TraceException(e.StackTrace, e.Message, mailTo);
            }

            return bResult;
        }

        /// <summary>
        /// Prefixes each entry with ';' and drops the first character: ["a","b"] gives ";a;b", then
        /// "a;b". An empty list gives an empty string, which MailTo uses to leave out the cc and
        /// bcc parts.
        /// </summary>
        private String ListToString(List<String> stringList, String sSeparator)
        {
            String s = String.Empty;
            StringBuilder sb = new StringBuilder();
            foreach (String s2 in stringList)
            {
                sb.Append(";" + s2);
            }

            if (sb.Length > 0)
                s = sb.ToString().Substring(1);

            return s;
        }
    }
}
