using System;
using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace Encore.DataContainers.Communications
{
    /// <summary>
    /// An e-mail message, sent through System.Net.Mail.SmtpClient as the caller's config file
    /// (system.net/mailSettings) sets it up.
    /// </summary>
    public class EncoreSmtp
    {
        public string From { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        /// <summary>
        /// Sender and recipient must be well-formed addresses, and the subject must be present.
        /// </summary>
        public ValidationResults Validate()
        {
            ValidationResults results = new ValidationResults();
            if (!IsAddress(this.From))
            {
                results.AddResult(new ValidationResult("The sender's address is not valid.", this.From, "EncoreSmtpVR_FromInvalid", null, null));
            }
            if (!IsAddress(this.To))
            {
                results.AddResult(new ValidationResult("The recipient's address is not valid.", this.To, "EncoreSmtpVR_ToInvalid", null, null));
            }
            if (String.IsNullOrWhiteSpace(this.Subject))
            {
                results.AddResult(new ValidationResult("The subject is required.", this.Subject, "EncoreSmtpVR_SubjectRequired", null, null));
            }
            return results;
        }

        /// <summary>
        /// Sends the message with the SMTP settings of the caller's config file
        /// (system.net/mailSettings/smtp). They are applied to the client here too, since not
        /// every runtime's SmtpClient applies the delivery method and pickup folder itself.
        /// </summary>
        public void Send()
        {
            using (MailMessage message = new MailMessage(this.From, this.To, this.Subject, this.Body))
            using (SmtpClient client = new SmtpClient())
            {
                SmtpSection config = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
                if (config != null)
                {
                    client.DeliveryMethod = config.DeliveryMethod;
                    if (!String.IsNullOrEmpty(config.SpecifiedPickupDirectory.PickupDirectoryLocation))
                    {
                        client.PickupDirectoryLocation = config.SpecifiedPickupDirectory.PickupDirectoryLocation;
                    }
                    if (!String.IsNullOrEmpty(config.Network.Host))
                    {
                        client.Host = config.Network.Host;
                        client.Port = config.Network.Port;
                    }
                }
                client.Send(message);
            }
        }

        private static bool IsAddress(string address)
        {
            if (String.IsNullOrWhiteSpace(address))
            {
                return false;
            }
            try
            {
                return new MailAddress(address).Address == address.Trim();
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
