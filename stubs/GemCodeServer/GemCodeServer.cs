// Stand-in for the gem-code web server: redeems 18-character codes over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// POST form field "key": an unknown code answers "null", a used one "checked", else the code is
/// marked used and the answer is "done|N" (N gems).
/// </summary>
public class GemCodeServer : IDisposable
{
    public string baseUrl;

    Dictionary<string, int> codes;
    HashSet<string> used = new HashSet<string>();
    HttpListener listener;

    public GemCodeServer(Dictionary<string, int> codes)
    {
        this.codes = codes;
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        baseUrl = "http://127.0.0.1:" + port + "/";
        listener = new HttpListener();
        listener.Prefixes.Add(baseUrl);
        listener.Start();
        Thread thread = new Thread(Serve);
        thread.IsBackground = true;
        thread.Start();
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            byte[] reply = Encoding.UTF8.GetBytes(Redeem(FormField(body, "key")));
            context.Response.ContentType = "text/plain";
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
            context.Response.Close();
        }
    }

    string Redeem(string key)
    {
        lock (used)
        {
            int gems;
            if (key == null || !codes.TryGetValue(key, out gems))
                return "null";
            if (!used.Add(key))
                return "checked";
            return "done|" + gems;
        }
    }

    /// <summary>
    /// A field of a url-encoded form body; null when absent.
    /// </summary>
    static string FormField(string body, string name)
    {
        foreach (string pair in body.Split('&'))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == name)
                return WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return null;
    }

    public void Dispose()
    {
        listener.Close();
    }
}
