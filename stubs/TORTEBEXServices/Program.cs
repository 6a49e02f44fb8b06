// Stand-in for the TORTEBEX sign-in and configuration web service (not the real service): a
// small SOAP 1.1 server on http://localhost:8088/ answering Login, GetClientConfig,
// SetClientConfig and CheckReceiveFiles from the accounts file, one configuration file per login
// and the FTP root.
// Usage: TORTEBEXServices.exe <accounts file> <data folder> <ftp root>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace TORTEBEXServices
{
	static class Program
	{
		static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		static readonly XNamespace Ns = "http://norlaza.net/";
		const string SessionCookie = "ASP.NET_SessionId";

		static string _accounts, _data, _ftpRoot;
		static readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();

		static void Main(string[] args)
		{
			_accounts = args[0];
			_data = args[1];
			_ftpRoot = args[2];

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://localhost:8088/");
			listener.Start();
			Console.WriteLine("Listening on http://localhost:8088/");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Handle(context);
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
					Reply(context, 500, new XElement(Soap + "Fault",
						new XElement("faultcode", "soap:Client"), new XElement("faultstring", ex.Message)));
				}
			}
		}

		static void Handle(HttpListenerContext context)
		{
			XDocument request = XDocument.Load(context.Request.InputStream);
			XElement call = request.Root.Element(Soap + "Body").Elements().First();
			string operation = call.Name.LocalName;
			Console.WriteLine("{0} {1}", DateTime.Now, operation);

			if (operation == "Login")
			{
				string login = (string)call.Element(Ns + "username");
				bool valid = File.ReadAllLines(_accounts).Any(line => line.Trim() == login + " " + (string)call.Element(Ns + "password"));
				if (valid)
				{
					string session = Guid.NewGuid().ToString("N");
					lock (_sessions)
						_sessions[session] = login;
					context.Response.AppendHeader("Set-Cookie", SessionCookie + "=" + session + "; path=/");
				}
				Reply(context, 200, Result(operation, valid));
				return;
			}

			Cookie cookie = context.Request.Cookies[SessionCookie];
			string account;
			lock (_sessions)
				if (cookie == null || !_sessions.TryGetValue(cookie.Value, out account))
					throw new InvalidOperationException("Not logged in");

			string file = Path.Combine(_data, account + ".xml");
			switch (operation)
			{
				case "GetClientConfig":
					Reply(context, 200, Result(operation, XDocument.Load(file).Root.Elements()));
					break;
				case "SetClientConfig":
					new XDocument(new XElement(Ns + "ClientConfig", call.Element(Ns + "clientConfig").Elements())).Save(file);
					Reply(context, 200, new XElement(Ns + "SetClientConfigResponse"));
					break;
				case "CheckReceiveFiles":
					bool waiting = XDocument.Load(file).Descendants(Ns + "Alias").Any(alias =>
					{
						string rx = Path.Combine(_ftpRoot, account, (string)alias, "rx");
						return Directory.Exists(rx) && Directory.GetFiles(rx).Length > 0;
					});
					Reply(context, 200, Result(operation, waiting));
					break;
				default:
					throw new InvalidOperationException("Unknown operation " + operation);
			}
		}

		static XElement Result(string operation, object content)
		{
			if (content is bool)
				content = (bool)content ? "true" : "false";
			return new XElement(Ns + (operation + "Response"), new XElement(Ns + (operation + "Result"), content));
		}

		static void Reply(HttpListenerContext context, int status, XElement body)
		{
			XDocument envelope = new XDocument(new XElement(Soap + "Envelope",
				new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", body)));
			byte[] bytes = Encoding.UTF8.GetBytes(envelope.Declaration + envelope.ToString(SaveOptions.DisableFormatting));
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
