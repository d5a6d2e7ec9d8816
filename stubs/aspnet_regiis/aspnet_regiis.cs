// Stand-in for ASP.NET's aspnet_regiis.exe (no IIS here): it records each call's arguments, one
// line a call, in aspnet_regiis.log in the %SystemRoot% folder.
using System;
using System.IO;

class aspnet_regiis
{
    static void Main(string[] args)
    {
        string log = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), "aspnet_regiis.log");
        File.AppendAllText(log, string.Join(" ", args) + Environment.NewLine);
    }
}
