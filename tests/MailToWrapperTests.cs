using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Allador.Windows.Tests
{
    public class MailToWrapperTests
    {
        // Mono runs an address as a program when an executable of exactly that name is in the
        // working directory, so a script of that name stands in for the mail client.
        private static void AssertMailClientGets(String expectedAddress, Func<CMailToWrapper, Boolean> send)
        {
            String folder = TestHelpers.CreateTempFolder();
            String marker = Path.Combine(folder, "marker");
            String script = Path.Combine(folder, expectedAddress);
            File.WriteAllText(script, "#!/bin/sh\ntouch '" + marker + "'\n");
            Process.Start("chmod", "+x '" + script + "'").WaitForExit();

            String previous = Environment.CurrentDirectory;
            // The previous directory is restored in finally, so a failing send does not leave
            // later tests in this folder.
            Environment.CurrentDirectory = folder;
            try
            {
                Assert.True(send(new CMailToWrapper()));
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }

            // The script runs as a separate process, so the test polls for up to about ten seconds
            // (100 tries of 100 ms).
            for (int i = 0; i < 100 && !File.Exists(marker); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void MailToHandsTheAddressToTheMailClient()
        {
            AssertMailClientGets("mailto:a@x.org;b@x.org?cc=c@x.org&bcc=d@x.org&subject=Q%26A%20%231%20100%25&body=line1%0D%0Aline2", mail =>
            {
                mail.AddRecipientTo("a@x.org");
                // The surrounding spaces are expected to be trimmed, and To addresses joined by a
                // semicolon.
                mail.AddRecipientTo(" b@x.org ");
                mail.AddRecipientCc("c@x.org");
                mail.AddRecipientBcc("d@x.org");
                // In the expected address, &, #, % and space become %26, %23, %25 and %20, and CR
                // LF becomes %0D%0A.
                return mail.MailTo("Q&A #1 100%", "line1\r\nline2");
            });
            AssertMailClientGets("mailto:a@x.org", mail =>
            {
                mail.AddRecipientTo("a@x.org");
                // An empty subject and body are expected to add no query part at all.
                return mail.MailTo(String.Empty, String.Empty);
            });
        }

        [Fact]
        public void MailToRefusesAnAddressTooLong()
        {
            CMailToWrapper mail = new CMailToWrapper();
            mail.AddRecipientTo("a@x.org");
            using (TraceCapture trace = new TraceCapture())
            {
                // A 2080-character body alone pushes the command past the limit named in the
                // traced message.
                Assert.False(mail.MailTo("Hello", new String('x', 2080)));
                Assert.Contains("longer than 2080 characters", trace.Text);
            }
        }
    }
}
