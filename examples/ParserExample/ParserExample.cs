using System;
using BelroriaParser;

/// <summary>
/// Evaluates each argument as one line on a single Parser, so variables set with '=' carry over.
/// </summary>
class ParserExample
{
    static void Main(string[] args)
    {
        Parser parser = new Parser();
        for (int i = 0; i < args.Length; i++)
        {
            parser.Parse(args[i], i + 1, 1);
            if (!parser.Error)
                parser.EvaluatePostfix();
            Console.WriteLine(args[i] + " => " + (parser.Error ? parser.ErrorMessage : parser.Result.ToString()));
        }
    }
}
