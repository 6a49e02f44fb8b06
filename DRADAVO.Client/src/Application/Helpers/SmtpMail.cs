/*
 * Sends one plain-text mail through the given SMTP server, disposing the client after each send.
 */
using System;
using System.Net.Mail;

namespace DRADAVO.Client.Application.Helpers {
	public class SmtpMail {
		public static void SendMail(String smtpserver, String from, String recipient, String subject, String message) {
			using (SmtpClient mailClient = new SmtpClient(smtpserver)) {
				mailClient.Send(from, recipient, subject, message);
			}
		}
	}
}
