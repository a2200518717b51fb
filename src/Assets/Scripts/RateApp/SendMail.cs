using System;
using UnityEngine;

public static class SendMail
{
	// открывает почтовый клиент с готовым письмом
	public static void SendEmail(string toEmail, string subject, string body)
	{
		Application.OpenURL("mailto:" + toEmail + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
	}
}
