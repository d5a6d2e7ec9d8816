using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

/// <summary>
/// Does ASP.NET's hosting part for the StateList control: serves the pages of a site folder on
/// 127.0.0.1 at the given port, each request run by HttpRuntime in an ASP.NET application domain.
/// </summary>
public class AspNetHost : MarshalByRefObject
{
    /// <summary>
    /// Creates the ASP.NET domain for root; the host's and the control's assemblies go to root/bin.
    /// </summary>
    public static AspNetHost Create(string root)
    {
        string bin = Path.Combine(root, "bin");
        Directory.CreateDirectory(bin);
        foreach (Type t in new[] { typeof(AspNetHost), typeof(belroria.UserControls.StateList) })
            File.Copy(t.Assembly.Location, Path.Combine(bin, Path.GetFileName(t.Assembly.Location)), true);
        return (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", root);
    }

    public string Render(string page, string query)
    {
        StringWriter writer = new StringWriter();
        HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, query, writer));
        return writer.ToString();
    }

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
        AspNetHost host = Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site"));
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("serving http://127.0.0.1:" + port + "/Default.aspx");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string page = context.Request.Url.AbsolutePath.TrimStart('/');
            byte[] body = System.Text.Encoding.UTF8.GetBytes(host.Render(page == "" ? "Default.aspx" : page, context.Request.Url.Query.TrimStart('?')));
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
