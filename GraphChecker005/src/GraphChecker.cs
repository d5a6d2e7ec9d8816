using System.Globalization;
using DalnoVex;
using CyveMex;

public class GraphChecker : Checker
{

    public override string Check(string attempt, string answer, string errLevel)
    {
        try
        {
            string[] uA;
            string[] aA;
            FunTable funtab = new FunTable();

            // Checker algorithm (question, answer)

            // Syntax check question
            Expr q = new Expr(errLevel, funtab);

            // Check answer, should return +/- something
            uA = attempt.Split(',');
            aA = answer.Split(',');
            // The error text appends both part counts so the mismatch can be seen in the report.
            if (aA.Length != 2 || uA.Length != 2)
            {
                return "Syntax Error 1 in Question.  Please report this to your instructor." + aA.Length.ToString() + " " + uA.Length.ToString();
            }
            // Each attempted value must parse on its own, so it cannot reshape the formula it is put in.
            foreach (string v in uA)
                if (new Expr(v, funtab).parse() < 0)
                    return "Syntax Error 2 in Question.  Please report this to your instructor.";

            // Squared distance between the user's point and the proper answer
            Expr a = new Expr("((" + uA[0] + ")-(" + aA[0] + "))*((" + uA[0] + ")-(" + aA[0] + "))+((" + uA[1] + ")-(" + aA[1] + "))*((" + uA[1] + ")-(" + aA[1] + "))", funtab);

            // Syntax checks on user answer
            int qRc = q.parse();
            int aRc = a.parse();
            if (qRc < 0 || aRc < 0)
            {
                return "Syntax Error 2 in Question.  Please report this to your instructor." + qRc.ToString() + " " + aRc.ToString();
            }

            // Evaluate question and answer
            double qVal = q.eval();
            double aVal = a.eval();

            // Check student answer lies within the tolerance of the actual answer
            if (aVal <= qVal * qVal)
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

    public override string Check2(string attempt, string answer, string errLevel)
    {
        try
        {

            string[] uA, aA;
            FunTable funtab = new FunTable();

            // Here is the basic answer from the Qtype external file
            uA = attempt.Split(',');
            aA = answer.Split(',');

            // Syntax check for user answer and checking question
            string syntaxErr = "Syntax Error in Question.  Please report this to your instructor.";
            // The answer must hold the three line coefficients and the attempt two points as
            // x1,y1,x2,y2.
            if ((aA.Length != 3) || (uA.Length != 4))
            {
                return syntaxErr;
            }
            foreach (string v in uA)
                if (new Expr(v, funtab).parse() < 0)
                    return syntaxErr;

            // Basic calces on the question
            Expr question = new Expr(errLevel, funtab);
            int errQ = question.parse();
            if (errQ < 0)
            {
                return syntaxErr;
            }
            double qVal = question.eval();

            // Compare the answer from the student
            for (int i = 0; i < 4; i = i + 2)
            {
                // Substitutes point (uA[i], uA[i+1]) into the line a*x + b*y + c taken from the
                // answer; a point on the line gives 0.
                Expr userQ = new Expr("((" + uA[i] + ")*(" + aA[0] + "))+((" + uA[i + 1] + ")*(" + aA[1] + "))+(" + aA[2] + ")", funtab);
                int err = userQ.parse();
                if (err < 0)
                {
                    return syntaxErr;
                }
                double val = userQ.eval();
                // Accepts a residual whose absolute value is up to errLevel, so both points must
                // lie within tolerance; one failure ends the loop.
                if (System.Math.Abs(val) > qVal)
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

    public override string Check3(string attempt, string answer, string errLevel)
    {
        try
        {

            string[] uA, aA;
            FunTable funtab = new FunTable();

            string[] aAr = new string[6];

            // Here is the basic answer from the Qtype external file
            uA = attempt.Split(',');
            aA = answer.Split(',');

            // Syntax check for user answer and checking question
            string syntaxErr = "Syntax Error in Question.  Please report this to your instructor.";
            // The answer holds four coefficients of a*x*x + b*x + c + d*y, and the attempt holds
            // the vertex followed by one more point.
            if ((aA.Length != 4) || (uA.Length != 4))
            {
                return syntaxErr;
            }
            foreach (string v in uA)
                if (new Expr(v, funtab).parse() < 0)
                    return syntaxErr;

            // Basic calces on the question
            Expr question = new Expr(errLevel, funtab);
            int errQ = question.parse();
            if (errQ < 0)
            {
                return syntaxErr;
            }
            double qVal = question.eval();

            // Populate correct user answer.
            aAr[0] = uA[0];
            aAr[1] = uA[1];
            aAr[2] = uA[2];
            aAr[3] = uA[3];
            // The third point is the reflection of (uA[2], uA[3]) across the vertical line x =
            // uA[0], so a point on one side of the axis also gets checked on the other. Example:
            // uA = 2,5,3,1 gives the extra point (1, 1). double.Parse reads the invariant culture and
            // throws on malformed input, which the catch turns into "Syntax Error".
            aAr[4] = (2.0 * double.Parse(uA[0], CultureInfo.InvariantCulture) - double.Parse(uA[2], CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
            aAr[5] = uA[3];
            // A second point on the axis is its own reflection, so it could not show the vertex.
            if (double.Parse(uA[2], CultureInfo.InvariantCulture) == double.Parse(uA[0], CultureInfo.InvariantCulture))
                return "false";

            // Compare the answer from the student
            for (int i = 0; i < 6; i = i + 2)
            {
                // A point on the parabola makes this expression 0; all three points, including the
                // vertex, must be within errLevel.
                Expr userQ = new Expr("((" + aAr[i] + ")*(" +aAr[i] + ")*(" + aA[0] + "))+((" + aAr[i] + ")*(" + aA[1] + "))+(" + aA[2] + ")+((" + aA[3] + ")*("+aAr[i+1]+"))", funtab);
                int err = userQ.parse();
                if (err < 0)
                {
                    return syntaxErr;
                }
                double val = userQ.eval();
                if (System.Math.Abs(val) > qVal)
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
    /// These checks are not offered by this checker and always mark the attempt wrong.
    /// </summary>
    public override string Check4(string attempt, string answer, string errLevel) { return "false"; }
    public override string Check5(string attempt, string answer, string errLevel) { return "false"; }
    public override string Check6(string attempt, string answer, string errLevel) { return "false"; }
    public override string Check7(string attempt, string answer, string errLevel) { return "false"; }
    public override string Check8(string attempt, string answer, string errLevel) { return "false"; }
    public override string Check9(string attempt, string answer, string errLevel) { return "false"; }
}
