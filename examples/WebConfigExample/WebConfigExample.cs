using System;
using ALRADEX.CustomWebConfig;
using ALRADEX.Utilities;

/// <summary>
/// Reads the web app's config sections from App.config, prints them, then sends one mail through
/// utils.SendMail to the mail server named in system.net/mailSettings.
/// </summary>
class WebConfigExample
{
    static void Main(string[] args)
    {
        ADSection ad = ADSection.GetSection();
        Console.WriteLine("ADSection enable=" + ad.Enable);
        foreach (AdConnStrElement e in ad.AdConnStrings)
            Console.WriteLine("  " + e.Name + ": " + e.ADConnStr);

        mcGlobals g = mcGlobals.GetSection();
        Console.WriteLine("mcGlobals enable=" + g.Enable + " rootSite=" + g.rootSite + " rootDir=" + g.rootDir
            + " rootOrg=" + g.rootOrg + " videoSite=" + g.videoSite + " videoDir=" + g.videoDir
            + " chatSite=" + g.chatSite + " helpMail=" + g.helpMail + " ftpRoot=" + g.ftpRoot);

        Console.WriteLine("connection string mc: " + utils.getConnectionString("mc"));

        string to = args.Length > 0 ? args[0] : "student@example.com";
        string ret = utils.SendMail(to, g.helpMail, "Help desk", "Your request", "We received your request.\n", "The mathclass team", true);
        Console.WriteLine(ret == "" ? "mail sent to " + to : ret);
    }
}
