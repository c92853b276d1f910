/*
 * Opens the device mail composer with a prepared draft through Email.ComposeAsync. The three
 * methods differ only in how attachments are supplied: none, ready EmailAttachment objects, or
 * file paths turned into attachments. Every call body sits inside a try whose catch takes any
 * Exception, so callers never receive an exception from these methods. Where logging is present it
 * goes to Serilog.
 */
namespace CardScanner.Services.EmailService
{
    public class SendEmailService : ISendEmailService
    {
        public async Task SendEmail(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients,
                };

                // ComposeAsync only hands the draft to the device's mail app, and the user still
                // decides whether to send it. A device without email support raises
                // FeatureNotSupportedException, which is handled below.
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Email is not supported on this device
                Serilog.Log.Error(fbsEx, $"CardScanner - SendEmail Message: {fbsEx.Message}");
            }
            catch (Exception ex)
            {
                // Some other exception occurred
                Serilog.Log.Error(ex, $"CardScanner - SendEmail Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// The caller's attachment list is assigned directly to the message rather than copied item
        /// by item.
        /// </summary>
        public async Task SendEmailWithAttachments(string subject, string body, List<string> recipients, List<EmailAttachment> attachments)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients,
                    Attachments = attachments
                };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Email is not supported on this device
            }
            catch (Exception ex)
            {
                // Some other exception occurred
            }
        }

        public async Task SendEmailWithAttachmentsPaths(string subject, string body, List<string> recipients, List<string> attachmentPaths)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients
                };
                // Each path is resolved to an absolute path through FileInfo before the attachment
                // is built. An empty path list yields a draft with no attachments, and an invalid
                // path throws into the general catch, so no draft opens.
                foreach (var item in attachmentPaths)
                {
                    FileInfo info = new FileInfo(item);
                    message.Attachments.Add(new EmailAttachment(info.FullName));
                }
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Email is not supported on this device
            }
            catch (Exception ex)
            {
                // Some other exception occurred
                Serilog.Log.Error(ex, $"CardScanner - SendEmailWithAttachmentsPaths Message: {ex.Message} -Inner Exception: {ex.InnerException} - Stack Trace: {ex.StackTrace}");
            }
        }
    }
}
