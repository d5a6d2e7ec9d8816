/*
 * Grades comma-separated numeric answers against a tolerance parsed from errLevel, returning
 * "true", "false" or "Syntax Error" (any parse or index failure gives the latter). Check reads two
 * vectors from the attempt and accepts them when both are nonzero, both are orthogonal to the
 * answer's vector, and neither is a multiple of the other. Check2 counts the linearly independent
 * vectors in the answer by elimination and compares that count with the attempt's first field.
 * Check3 to Check9 return "false". isPerp treats a dot product below tol squared as zero.
 */
using System;
using CyveMex;

public class SampleChecker : Checker
{
    public override string Check(string attempt, string answer, string errLevel) {
	try {

	    double tol = double.Parse(errLevel);

	    string[] attempt_split = attempt.Split(',');
	    string[] answer_split = answer.Split(',');

	    int N_a = int.Parse(answer_split[0]);

	    double[] a = new double[N_a]; double[] b = new double[N_a]; double[] c = new double[N_a];

	    // The answer holds N_a and then N_a entries, and the attempt holds a then b. For example,
	    // answer "2,1,0" with attempt "0,1,0,2" gives a=(0,1) and b=(0,2): both are orthogonal to
	    // c and nonzero, but b=2a, so the result is "false".
	    if (attempt_split.Length != 2*N_a || answer_split.Length != N_a + 1) return "Syntax Error";

	    for(int i = 0; i < N_a; i++) {
		a[i] = System.Convert.ToDouble(attempt_split[i]);
		b[i] = System.Convert.ToDouble(attempt_split[i + N_a]);
		c[i] = System.Convert.ToDouble(answer_split[i + 1]);
	    }

	    // isPerp(a, a, tol) is true when a's squared length is below tol squared, so a near-zero a
	    // or b is rejected.
	    if (!isPerp(a, c, tol) || !isPerp(b, c, tol) || isPerp(a, a, tol) || isPerp(b, b, tol)) return "false";

	    return !isMult(a, b, tol) ? "true" : "false";
	}

	catch {
	    return "Syntax Error";
	}
    }

    public override string Check2(string attempt, string answer, string errLevel) {
	try {

	    double tol = double.Parse(errLevel);

	    string[] attempt_split = attempt.Split(',');
	    string[] answer_split = answer.Split(',');

	    int vectors = int.Parse(answer_split[0]);
	    // The answer is the vector count followed by the vectors laid end to end, so "2,1,0,0,1"
	    // gives N_a 2.
	    int N_a = vectors > 0 ? (answer_split.Length - 1)/vectors : 0;

	    if (vectors == 0 || (vectors*N_a + 1) != answer_split.Length) return "Syntax Error";

	    double[][] vects = new double[vectors][];

	    for (int r = 0; r < vectors; r++) {
		vects[r] = new double[N_a];

		for(int i = 0; i < N_a; i++) {
		    vects[r][i] = double.Parse(answer_split[r*N_a + i + 1]);
		}
	    }

	    // reduce overwrites rows of vects during elimination.
	    int ind = reduce(vects, tol);

	    return (ind.ToString() == attempt_split[0].Trim()) ? "true" : "false";
	}

	catch {
	    return "Syntax Error";
	}
    }


    public override string Check3(string attempt, string answer, string errLevel) {

	return "false";
    }

    public override string Check4(string attempt, string answer, string errLevel) {

	return "false";
    }

    public override string Check5(string attempt, string answer, string errLevel) {

	return "false";
    }

    public override string Check6(string attempt, string answer, string errLevel) {

	return "false";
    }

    public override string Check7(string attempt, string answer, string errLevel) {

	return "false";
    }

    public override string Check8(string attempt, string answer, string errLevel) {

	return "false";
    }

    public override string Check9(string attempt, string answer, string errLevel) {

	return "false";
    }

    private double[] scalarProd(double c, double[] a) {

	double[] ret = new double[a.Length];

	for (int i = 0; i < a.Length; i++) ret[i] = c * a[i];

	return ret;
    }

    private double[] sum(double[] a, double[] b) {

	double[] ret = new double[a.Length];

	for (int i = 0; i < a.Length; i++) ret[i] = a[i] + b[i];

	return ret;
    }

    private double dotProd(double[] a, double[] b) {

	double ret = 0.0;

	for (int i = 0; i < a.Length; i++) ret = ret + a[i] * b[i];

	return ret;
    }

    private bool isPerp(double[] a, double[] b, double tol) {

	return Math.Abs(dotProd(a, b)) < tol * tol;
    }

    private bool isMult(double[] a, double[] b, double tol) {

	// A near-zero b has a near-zero multiple only when a is near zero too.
	if (isPerp(b, b, tol)) return isPerp(a, a, tol);

	int ind = -1; double max = 0.0;

	for(int i = 0; i < a.Length; i++) if (max < Math.Abs(b[i])) {max = Math.Abs(b[i]); ind = i;}

	if (ind < 0) return false;

	// The pivot is b's largest-magnitude component, and subtracting (a[ind]/b[ind])·b zeroes it.
	// If the remainder is near zero, a is parallel to b.
	double[] c = sum(a, scalarProd(-a[ind]/b[ind], b));

	return isPerp(c, c, tol);
    }

    private int reduce(double[][] a, double tol) {

	int N_v = a.Length;
	int N_a = a[0].Length;

	int N_ind = 0;

	for (int i = 0; i < N_v; i++) {
	    // Rows whose squared length is below tol squared count as dependent and are not used as
	    // pivots.
	    if (dotProd(a[i], a[i]) < tol * tol) continue;

	    int ind = 0; double max = 0.0;

	    for (int j = 0; j < N_a; j++) if (Math.Abs(a[i][j]) > max) {ind = j; max = Math.Abs(a[i][j]);}

	    // Removes row i's pivot component from every later row. For rows (1,2) and (2,4), the
	    // pivot is j=1, so the second row becomes (2,4)−2·(1,2)=(0,0) and the count is 1.
	    for (int k = i+1; k < N_v; k++) a[k] = sum(a[k], scalarProd(-a[k][ind]/a[i][ind], a[i]));

	    ++N_ind;
	}

	return N_ind;
    }
}
