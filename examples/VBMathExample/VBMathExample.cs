using System;
using MelvoTec;

/// <summary>
/// Seeds the generator with the given number (default 1) and prints five random numbers.
/// </summary>
class VBMathExample
{
    static void Main(string[] args)
    {
        VBMath rnd = new VBMath();
        float seed = args.Length > 0 ? float.Parse(args[0]) : 1;
        rnd.VBRnd(-1);
        rnd.VBRandomize(seed);
        for (int i = 0; i < 5; i++)
            Console.WriteLine(rnd.VBRnd());
    }
}
