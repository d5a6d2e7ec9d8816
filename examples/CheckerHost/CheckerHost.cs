using System;
using System.Reflection;
using CyveMex;

/// <summary>
/// Does the host's part for the checker plug-ins: loads a checker assembly, creates its Checker
/// subclass and prints what Check (n = 1) or Check&lt;n&gt; returns.
/// </summary>
class CheckerHost
{
    static int Main(string[] args)
    {
        if (args.Length != 5)
        {
            Console.WriteLine("usage: CheckerHost <checker assembly> <n> <attempt> <answer> <errLevel>");
            return 1;
        }
        Assembly plugin = Assembly.LoadFrom(args[0]);
        foreach (Type t in plugin.GetTypes())
        {
            if (t.IsSubclassOf(typeof(Checker)) && !t.IsAbstract)
            {
                Checker checker = (Checker)Activator.CreateInstance(t);
                string method = args[1] == "1" ? "Check" : "Check" + args[1];
                Console.WriteLine(t.GetMethod(method).Invoke(checker, new object[] { args[2], args[3], args[4] }));
                return 0;
            }
        }
        Console.WriteLine("no Checker in " + args[0]);
        return 1;
    }
}
