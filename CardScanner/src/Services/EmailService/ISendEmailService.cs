/*
 * Sends email with a subject and body to a list of recipients, either plain or with attachments.
 * The attachments are given either as MAUI EmailAttachment objects or as file paths.
 */
using Microsoft.Maui.ApplicationModel.Communication;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CardScanner.Services.EmailService
{
    public interface ISendEmailService
    {
        Task SendEmail(string subject, string body, List<string> recipients);

        Task SendEmailWithAttachments(string subject, string body, List<string> recipients, List<EmailAttachment> attachments);

        Task SendEmailWithAttachmentsPaths(string subject, string body, List<string> recipients, List<string> attachmentPaths);
    }
}
