// Stand-in for the portal's web API (https://www.portal.example), not the real portal: one account,
// sessions kept in memory, usage read from usage.txt ("<login>;<month line>") beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Portal
{
    public static class Program
    {
        // Portal <url, e.g. http://127.0.0.1:8080/> <user name> <password>
        static void Main(string[] args)
        {
            Start(args[0], args[1], args[2]);
            Console.WriteLine("Portal stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string url, string login, string passwd)
        {
            var sessions = new HashSet<string>();
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                        Answer(listener.GetContext(), login, passwd, sessions);
                }
                catch (Exception) when (!listener.IsListening)
                {
                    // stopped
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Answer(HttpListenerContext context, string login, string passwd, HashSet<string> sessions)
        {
            Cookie session = context.Request.Cookies["session"];
            string reply = "NOT FOUND";
            context.Response.StatusCode = 404;
            switch (context.Request.Url.AbsolutePath)
            {
                case "/api/login.php":
                    var form = new StreamReader(context.Request.InputStream).ReadToEnd().Split('&')
                        .Select(field => field.Split('=')).Where(field => field.Length == 2).ToLookup(field => field[0], field => WebUtility.UrlDecode(field[1]));
                    context.Response.StatusCode = 200;
                    reply = "WRONG LOGIN";
                    if (form["login"].FirstOrDefault() == login && form["passwd"].FirstOrDefault() == passwd)
                    {
                        string id = Guid.NewGuid().ToString("N");
                        sessions.Add(id);
                        context.Response.SetCookie(new Cookie("session", id, "/"));
                        reply = "OK";
                    }
                    break;
                case "/api/logout.php":
                    if (session != null)
                        sessions.Remove(session.Value);
                    context.Response.StatusCode = 200;
                    reply = "OK";
                    break;
                case "/api/usage.php":
                    context.Response.StatusCode = 403;
                    reply = "NOT SIGNED IN";
                    if (session != null && sessions.Contains(session.Value))
                    {
                        context.Response.StatusCode = 200;
                        reply = string.Join("\n", File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "usage.txt"))
                            .Where(line => line.StartsWith(login + ";")).Select(line => line.Substring(login.Length + 1)));
                    }
                    break;
            }
            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
