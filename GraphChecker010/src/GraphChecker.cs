/*
 * Grades a student's answer by building arithmetic formulas from comma-separated text and
 * evaluating them as DalnoVex expressions that share one function table. Check compares an
 * attempted pair of values with an answer pair by their squared distance against a tolerance.
 * Check2 tests that two attempted pairs each give a small result in A*x+B*y+C. Both return "true",
 * "false" or an error message, and any exception becomes "Syntax Error". Check3 through Check9
 * always return "false".
 */
using System;

public class GraphChecker : CyveMex.Checker {
    

      //*** Function to test for the Main ***-->    
    static void Main(string[] args)
    {
        GraphChecker checker = new GraphChecker();
        // Traced: the differences are -0.034 and -0.04, so the squared distance is
        // 0.001156+0.0016=0.002756, below 0.2*0.2=0.04, and "true" is printed after the formula
        // line that Check writes.
        System.Console.WriteLine(checker.Check("-2.034,0.96", "-2,1", "0.2"));
    }



    //*** Check #1 ***-->
    public override string Check(string attempt, string answer, string errLevel) {
        try {
            string[] attemptParts = attempt.Split( ','); 
            string[] answerParts = answer.Split( ','); 

            DalnoVex.FunTable fTable = new DalnoVex.FunTable();
            DalnoVex.Expr e1 = new DalnoVex.Expr("(" + errLevel + ")", fTable);
            // Exactly two parts are required on each side, so a value that contains its own comma
            // is rejected here.
            if (answerParts.Length != 2 || attemptParts.Length != 2) {
                return "Syntax Error in Question.  Please report this to your instructor.";
            }
            // Each attempted value must parse on its own, so it cannot reshape the formula it is put in.
            foreach (string v in attemptParts)
                if (new DalnoVex.Expr(v, fTable).parse() < 0)
                    return "Syntax Error in Question.  Please report this to your instructor.";
            // Builds (x-a)*(x-a)+(y-b)*(y-b) as text, with every operand parenthesised so that
            // negative values stay grouped, as in ((-2.034)-(-2)).
            string expr2 = "((" + attemptParts[0] + ")-(" + answerParts[0] + "))*((" + attemptParts[0] + ")-(" + answerParts[0] + "))+((" + attemptParts[1] + ")-(" + answerParts[1] + "))*((" + attemptParts[1] + ")-(" + answerParts[1] + "))";
            System.Console.WriteLine(expr2);
            DalnoVex.Expr e2 = new DalnoVex.Expr(expr2, fTable);
            int p1 = e1.parse();
            int p2 = e2.parse();
            if (p1 < 0 || p2 < 0) {
                return "Syntax Error in Question.  Please report this to your instructor." + p1.ToString() + " " + p2.ToString();
            }

            double v1 = e1.eval();
            double v2 = e2.eval();

            // Squared distance is compared with the squared tolerance, so no square root is
            // needed, and a distance exactly equal to the tolerance counts as correct.
            if (v2 <= v1 * v1) {
                return "true";
            }
            else {
                return "false";
            }
        } catch {
            return "Syntax Error";
        }
    }


    //*** Check #2 ***-->
    public override string Check2(string attempt, string answer, string errLevel) {
        try {
            string[] attemptParts = attempt.Split( ','); // split student input (X1, Y1, X2, Y2)
            string[] answerParts = answer.Split( ','); // split answer (A, B, C)



            DalnoVex.FunTable fTable = new DalnoVex.FunTable();
            DalnoVex.Expr e1 = new DalnoVex.Expr("(" + errLevel + ")", fTable);
            System.Console.WriteLine("(" + errLevel + ")");
            // Three answer coefficients A, B, C and four attempt values, read as two x,y pairs,
            // are required.
            if (answerParts.Length != 3 || attemptParts.Length != 4) {
                return "Syntax Error in Question.  Please report this to your instructor.";
            }
            foreach (string v in attemptParts)
                if (new DalnoVex.Expr(v, fTable).parse() < 0)
                    return "Syntax Error in Question.  Please report this to your instructor.";
            int p1 = e1.parse();

            // Steps by two so that i picks each pair's x and i+1 its y; the formula gives zero for
            // a pair that satisfies A*x+B*y+C=0 exactly.
            for(int i = 0; i < 4; i = i + 2){
              System.Console.WriteLine("Debug: ((" + attemptParts[i] + ")*(" + answerParts[0] + "))+((" + attemptParts[i + 1] + ")*(" + answerParts[1] + "))+(" + answerParts[2] + ")");
              DalnoVex.Expr e2 = new DalnoVex.Expr("((" + attemptParts[i] + ")*(" + answerParts[0] + "))+((" + attemptParts[i + 1] + ")*(" + answerParts[1] + "))+(" + answerParts[2] + ")", fTable);  
              int p2 = e2.parse();
              if (p1 < 0 || p2 < 0) {
                  // The message appends both parse codes, the value of e2 and the pair index.
                  return "Syntax Error 2 in Question.  Please report this to your instructor." + p1.ToString() + " " + p2.ToString() + " " + e2.eval().ToString() + " " + i;
              }
              double v1 = e1.eval();
              double v2 = e2.eval();
              // The result is compared with the tolerance itself, not squared, and the first pair
              // over it ends the check, so "true" needs both pairs within it. Example: with A=1,
              // B=-1, C=0, the pair (2,2.1) gives -0.1 and passes a tolerance of 0.2.
              if (Math.Abs(v2) > v1) {
                  return "false";
              }
            }

            return "true";
        } catch {
            return "Syntax Error";
        }
    }

    //*** Check #3 ***-->
    public override string Check3(string attempt, string answer, string errLevel) {
      return "false";
    }

    //*** Check #4 ***-->
    public override string Check4(string attempt, string answer, string errLevel) {
      return "false";
    }

    //*** Check #5 ***-->
    public override string Check5(string attempt, string answer, string errLevel) {
      return "false";
    }

    //*** Check #6 ***-->
    public override string Check6(string attempt, string answer, string errLevel) {
      return "false";
    }

    //*** Check #7 ***-->
    public override string Check7(string attempt, string answer, string errLevel) {
      return "false";
    }

    //*** Check #8 ***-->
    public override string Check8(string attempt, string answer, string errLevel) {
      return "false";
    }

    //*** Check #9 ***-->
    public override string Check9(string attempt, string answer, string errLevel) {
      return "false";
    }
}
