/*
 * Grades an attempt against an expected answer for several graph questions, returning "true",
 * "false" or an error message. The first five methods follow one pattern. They split the attempt
 * and answer strings on commas and check the part counts, then parse every attempted part alone.
 * They parse and evaluate errLevel as the tolerance, then build a formula string from the parts,
 * parse it with a fresh FunTable and evaluate it. An Expr is always parsed before eval is called,
 * and a negative parse result is treated as a syntax error.
 */
using System;
using System.Globalization;
using CyveMex;
using DalnoVex;

public class GraphChecker : Checker
{	

    /// <summary>
    /// Accepts when the attempted point (x,y) lies within errLevel of the answer point. It builds
    /// the squared distance as text and compares it with errLevel squared, so no square root is
    /// needed. Example: attempt "1,2", answer "1,3" and errLevel "1" give 0+1=1 &lt;= 1, so the
    /// result is "true".
    /// </summary>
    public override string Check(string attempt, string answer, string errLevel) //Line Question
    {
        try
        {
            char[] separator = { ',' };
            string[] attemptParts = attempt.Split(separator);
            string[] answerParts = answer.Split(separator);
            FunTable ft = new FunTable();

            // Split keeps empty entries, so a trailing comma such as "1,2," yields three parts and
            // fails this check.
            if (answerParts.Length != 2 || attemptParts.Length != 2)
            {
                return "Syntax Error in Question.  Please report this to your instructor.";
            }

            // Each attempted value must parse on its own, so it cannot reshape the formula it is put in.
            foreach (string v in attemptParts)
                if (new Expr(v, ft).parse() < 0)
                    return "Syntax Error in Question.  Please report this to your instructor.";

            Expr e1 = new Expr(errLevel, ft);
            Expr e2 = new Expr(("((" + attemptParts[0] + ")-(" + answerParts[0] + "))*((" + attemptParts[0] + ")-(" + answerParts[0] + "))+((" + attemptParts[1] + ")-(" + answerParts[1] + "))*((" + attemptParts[1] + ")-(" + answerParts[1] + "))"), ft);

            int e1P, e2P;

            e1P = e1.parse();
            e2P = e2.parse();

            if (e1P < 0 || e2P < 0)
            {
                return "Syntax Error in Question.  Please report this to your instructor.";
            }

            double d1, d2;

            d1 = e1.eval();
            d2 = e2.eval();

            // Because the tolerance is squared here, a negative errLevel behaves like its
            // magnitude.
            if (d2 <= d1 * d1)
            {
                return "true";
            }
            else
            {
                return "false";
            }

        }
        catch
        {
            // Any exception thrown inside the try ends here, with a shorter message than the one
            // used for parse failures.
            return "Syntax Error";
        }
        
    }

    /// <summary>
    /// The answer gives three coefficients a,b,c and the attempt gives two points. Each point is
    /// put into a*x+b*y+c and must give a value within errLevel of zero, so both points must lie
    /// near the line a*x+b*y+c=0. Unlike Check, the tolerance is not squared, so a negative
    /// errLevel makes every point fail.
    /// </summary>
    public override string Check2(string attempt, string answer, string errLevel) //Circle Question
    {
        try
        {
            char[] separator = { ',' };
            string[] attemptParts = attempt.Split(separator);
            string[] answerParts = answer.Split(separator);
            FunTable ft = new FunTable();

            string error= "Syntax Error in Question.  Please report this to your instructor.";

            if (answerParts.Length != 3 || attemptParts.Length != 4)
            {
                return (error);
            }

            foreach (string v in attemptParts)
                if (new Expr(v, ft).parse() < 0)
                    return (error);

            Expr e1;
            int e1P;

            e1 = new Expr(errLevel, ft);

            e1P = e1.parse();

            if (e1P < 0)
            {
                return (error);
            }

            double d1, d2;

            d1 = e1.eval();

            Expr e2;
            int e2P;

            // i takes the values 0 and 2, pairing attemptParts[0],[1] and [2],[3] as (x,y). The
            // first point outside tolerance returns "false" without checking the rest.
            for (int i = 0; i < 4; i += 2)
            {
                e2 = new Expr("((" + attemptParts[i] + ")*(" + answerParts[0] + "))+((" + attemptParts[i + 1] + ")*(" + answerParts[1] + "))+(" + answerParts[2] + ")", ft);

                e2P = e2.parse();

                if (e2P < 0)
                {
                    return(error);
                }

                d2 = e2.eval();

                if (Math.Abs(d2) > d1)
                {
                    return "false";
                }

            }
            return "true";

        }
        catch
        {
            return "Syntax Error";
        }
    }

    /// <summary>
    /// The answer gives a,b,c,d and the attempt gives two points. Every checked point must make
    /// a*x*x+b*x+c+d*y lie within errLevel of zero. A third point is made by reflecting the second
    /// across the vertical line through the first, which tests the curve's symmetry about that
    /// line.
    /// </summary>
    public override string Check3(string attempt, string answer, string errLevel) //Fourth Vertex
    {
        try
        {
            char[] separator = { ',' };
            string[] attemptParts = attempt.Split(separator);
            string[] answerParts = answer.Split(separator);
            string[] points = new string[6];

            FunTable ft = new FunTable();

            string error = "Syntax Error in Question.  Please report this to your instructor.";

            if (answerParts.Length != 4 || attemptParts.Length != 4)
            {
                return (error);
            }

            foreach (string v in attemptParts)
                if (new Expr(v, ft).parse() < 0)
                    return (error);

            Expr e1 = new Expr(errLevel, ft);
            int e1P;

            e1P = e1.parse();

            if (e1P < 0)
            {
                return (error);
            }

            double d1, d2;

            d1 = e1.eval();

            points[0] = attemptParts[0];
            points[1] = attemptParts[1];
            points[2] = attemptParts[2];
            points[3] = attemptParts[3];
            // double.Parse needs plain invariant-culture numbers, so an attempted part that Expr
            // accepts but that is not a plain number throws here and ends in the catch. Example:
            // x0=1 and x1=3 give a reflected x of 2*1-3 = -1, with the same y as the second point.
            points[4] = (2 * double.Parse(attemptParts[0], CultureInfo.InvariantCulture)  - double.Parse(attemptParts[2], CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
            points[5] = attemptParts[3];
            // A second point on the axis is its own reflection, so it could not show the vertex.
            if (double.Parse(attemptParts[2], CultureInfo.InvariantCulture) == double.Parse(attemptParts[0], CultureInfo.InvariantCulture))
                return "false";

            Expr e2;
            int e2P;

            for (int i = 0; i < 6; i+=2)
            {
                // Each pass uses points[i] as x and points[i+1] as y. It checks the two attempted
                // points first, then the reflected one.
                e2 = new Expr("((" + points[i] + ")*(" + points[i] + ")*(" + answerParts[0] + "))+((" + points[i] + ")*(" + answerParts[1] + "))+(" + answerParts[2] + ")+((" + answerParts[3] +  ")*(" + points[i + 1] + "))", ft);

                e2P = e2.parse();

                if (e2P < 0)
                {
                    return (error);
                }

                d2 = e2.eval();

                if (Math.Abs(d2) > d1)
                {
                    return "false";
                }

            }

            return "true";

        }
        catch
        {
            return "Syntax Error";
        }
    }

    /// <summary>
    /// Checks two lines independently, with the tolerance rule of Check2. For j=0 the first four
    /// attempted values, two points, go into the line answerParts[0..2]. For j=1 the next four go
    /// into answerParts[3..5].
    /// </summary>
    public override string Check4(string attempt, string answer, string errLevel) //150 Question
    {
        try
        {
            char[] separator = { ',' };
            string[] attemptParts = attempt.Split(separator);
            string[] answerParts = answer.Split(separator);

            FunTable ft = new FunTable();

            string error = "Syntax Error in Question.  Please report this to your instructor.";

            if (answerParts.Length != 6 || attemptParts.Length != 8)
            {
                return (error);
            }

            foreach (string v in attemptParts)
                if (new Expr(v, ft).parse() < 0)
                    return (error);

            Expr e1 = new Expr(errLevel, ft);
            int e1P;

            e1P = e1.parse();

            if (e1P < 0)
            {
                return (error);
            }

            double d1, d2;

            d1 = e1.eval();

            Expr e2;
            int e2P;

            for (int j = 0; j < 2; j++){
                for (int i = 0; i < 4; i += 2)
                {
                    // Example: j=1 and i=2 pair attemptParts[6] and [7] with the coefficients
                    // answerParts[3], [4] and [5].
                    e2 = new Expr("((" + attemptParts[(4 * j) + i] + ")*(" + answerParts[3 * j] + "))+((" + attemptParts[(4 * j) + i + 1] + ")*(" + answerParts[(3 * j) + 1] + "))+(" + answerParts[(3 * j) + 2] + ")", ft);

                    e2P = e2.parse();

                    if (e2P < 0)
                    {
                        return (error);
                    }

                    d2 = e2.eval();

                    if (Math.Abs(d2) > d1)
                    {
                        return "false";
                    }

                }
            }

            return "true";

        }
        catch
        {
            return "Syntax Error";
        }
    }

    /// <summary>
    /// Compares one attempted value with the single answer value by squaring their difference and
    /// comparing it with errLevel squared, which amounts to |value-answer| &lt;= errLevel. Example:
    /// value 4.9, answer 5 and errLevel 0.2 give about 0.01 &lt;= 0.04, so the result is "true".
    /// </summary>
    public override string Check5(string attempt, string answer, string errLevel) //Circle_At Origin Question
    {
        try
        {
            char[] separator = { ',' };
            string[] attemptParts = attempt.Split(separator);
            string[] answerParts = answer.Split(separator);
            FunTable ft = new FunTable();

            if (answerParts.Length != 1 || attemptParts.Length != 11)
            {
                return "Syntax Error in Question.  Please report this to your instructor.";
            }

            foreach (string v in attemptParts)
                if (new Expr(v, ft).parse() < 0)
                    return "Syntax Error in Question.  Please report this to your instructor.";

            Expr e1 = new Expr(errLevel, ft);
            // Only the eleventh attempted value is graded; the other ten are required by the
            // length check and must parse, but are not graded.
            Expr e2 = new Expr(("((" + attemptParts[10] + ")-(" + answerParts[0] + "))*((" + attemptParts[10] + ")-(" + answerParts[0] + "))"), ft);

            int e1P, e2P;

            e1P = e1.parse();
            e2P = e2.parse();

            if (e1P < 0 || e2P < 0)
            {
                return "Syntax Error in Question.  Please report this to your instructor.";
            }

            double d1, d2;

            d1 = e1.eval();
            d2 = e2.eval();

            if (d2 <= d1 * d1)
            {
                return "true";
            }
            else
            {
                return "false";
            }

        }
        catch
        {
            return "Syntax Error";
        }
    }

    /// <summary>
    /// Check6 through Check9 ignore their arguments and parse nothing. Check6 always returns
    /// "true", and the other three always return "false".
    /// </summary>
    public override string Check6(string attempt, string answer, string errLevel) //Choose Values of A,B,C,D, Diagonal = 0 4pt
    {
        return "true";
    }

    public override string Check7(string attempt, string answer, string errLevel) //Choose Values of A,B,C,D, Diagonal = 0 5pt
    {
        return "false";
    }

    public override string Check8(string attempt, string answer, string errLevel) //Choose Values of A,B,C,D, Diagonal != 0
    {
        return "false";
    }

    public override string Check9(string attempt, string answer, string errLevel) //Graph Plane Equation Question
    {
        return "false";
    }

}
