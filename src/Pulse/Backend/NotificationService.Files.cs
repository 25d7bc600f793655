using System.Net.Mail;
using Pulse.Data;

namespace Pulse.Backend
{
    /// <summary>
    /// Minimal activity notification (issue 12, until issue 8's): an e-mail to the account with a link to the activity.
    /// </summary>
    public partial class NotificationService
    {
        public void SendActivityNotification(NotificationType type, Account account, Activity activity)
        {
            var file = activity as ShareFileActivity;
            var message = new MailMessage();
            message.To.Add(account.EmailAddress);
            message.Subject = "A file was uploaded to your Pulse stream";
            message.Body = (file == null ? "" : file.FileName + "\n") + Pulse.Web.Backend.Current.Settings.GetSettings().SiteUrl + "/streams/" + account.Id + "/activities/" + activity.Id;
            MailSender.Send(message);
        }
    }
}
