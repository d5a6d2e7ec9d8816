// Stand-in for the mail server that the web app sends through (no mail server is at hand here):
// a small SMTP receiver on 127.0.0.1 that answers the dialogue and prints each message it gets.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class SmtpReceiver
{
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 2525;
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SMTP receiver listening on 127.0.0.1:" + port);
        while (true)
        {
            Console.WriteLine(Receive(listener));
            Console.WriteLine("-- end of message --");
        }
    }

    /// <summary>
    /// Serves one client and returns the envelope and the message text it sent.
    /// </summary>
    public static string Receive(TcpListener listener)
    {
        StringBuilder message = new StringBuilder();
        using (TcpClient client = listener.AcceptTcpClient())
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            StreamWriter writer = new StreamWriter(stream, Encoding.ASCII);
            writer.NewLine = "\r\n";
            writer.AutoFlush = true;
            writer.WriteLine("220 localhost SMTP receiver");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                if (verb == "DATA")
                {
                    writer.WriteLine("354 end data with <CR><LF>.<CR><LF>");
                    while ((line = reader.ReadLine()) != null && line != ".")
                        message.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
                    writer.WriteLine("250 message accepted");
                }
                else if (verb == "QUIT")
                {
                    writer.WriteLine("221 bye");
                    break;
                }
                else
                {
                    if (verb == "MAIL" || verb == "RCPT")
                        message.AppendLine(line);
                    writer.WriteLine("250 ok");
                }
            }
        }
        return message.ToString();
    }
}
