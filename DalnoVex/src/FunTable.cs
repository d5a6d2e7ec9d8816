/*
 * Builds the name-to-function map the parser consults: a Hashtable whose constructor registers
 * each built-in as a Func1Var or Func2Var wrapping a static helper or a Math method. Expr looks up
 * add, subtract, multiply, divide, neg, pow, abs, floor and factorial by fixed keys for operator
 * syntax, so those entries must stay. Any identifier missing here parses as a variable, and Expr
 * adds integral to the same instance.
 */
using System;
using System.Collections;
namespace DalnoVex
{
	/// <summary>
	/// Table of the functions known to the parser, keyed by name.
	/// </summary>
	public class FunTable:Hashtable
	{
		public static double add(double x,double y)
		{
			return x+y;
		}
		public static double subtract(double x,double y)
		{
			return x-y;
		}
		public static double multiply(double x,double y)
		{
			return x*y;
		}
		public static double divide(double x,double y)
		{
			return x/y;
		}
		public static double neg(double x)
		{
			return -x;
		}
		/// <summary>
		/// These reciprocals use plain double division, so at a zero of the denominator they give
		/// ±infinity or a very large value, not an exception.
		/// </summary>
		public static double cot(double x)
		{
			return 1.0/Math.Tan(x);
		}
		public static double sec(double x)
		{
			return 1.0/Math.Cos(x);
		}
		public static double csc(double x)
		{
			return 1.0/Math.Sin(x);
		}
		/// <summary>
		/// 2·atan(1) is π/2, so this is π/2 − atan(x), ranging over (0, π); for example, arccot(1)
		/// = π/4.
		/// </summary>
		public static double arccot(double x)
		{
			return -Math.Atan(x)+2.0*Math.Atan(1.0);
		}
		/// <summary>
		/// NaN fails both comparisons and maps to 0.
		/// </summary>
		public static double sign(double x)
		{
			return (x > 0.0 ? 1.0 : (x < 0.0 ? -1.0 : 0.0));
		}
		/// <summary>
		/// Defined for |x| ≥ 1, since inside (-1,1) the square root gives NaN. For x=1, atan(1/0)
		/// is π/2, so the result is 0, while arccsc(1) is π/2.
		/// </summary>
		public static double arcsec(double x)
		{
			return 2.0*Math.Atan(1.0)-Math.Atan(sign(x)/Math.Sqrt(x*x-1));
		}
		public static double arccsc(double x)
		{
			return Math.Atan(sign(x)/Math.Sqrt(x*x-1));
		}
		public static double coth(double x)
		{
			return ((Math.Exp(x)+Math.Exp(-x))/2)/((Math.Exp(x)-Math.Exp(-x))/2);
		}
		public static double sech(double x)
		{
			return (2/(Math.Exp(x)+Math.Exp(-x)));
		}
		public static double csch(double x)
		{
			return (2/(Math.Exp(x)-Math.Exp(-x)));
		}
		public static double arcsinh(double x)
		{
			return Math.Log(x+Math.Sqrt(x*x+1));
		}
		public static double arccosh(double x)
		{
			return Math.Log(x+Math.Sqrt(x*x-1));
		}
		/// <summary>
		/// At x=1 the result is +infinity, at -1 it is -infinity, and beyond ±1 it is NaN.
		/// </summary>
		public static double arctanh(double x)
		{
			return Math.Log((1+x)/(1-x))/2;
		}
		public static double arccoth(double x)
		{
			return Math.Log((x+1)/(x-1))/2;
		}
		public static double arcsech(double x)
		{
			return Math.Log((Math.Sqrt(-x*x+1)+1)/x);
		}
		public static double arccsch(double x)
		{
			return Math.Log((sign(x)*Math.Sqrt(x*x+1)+1)/x);
		}
		/// <summary>
		/// When either side is NaN the comparison fails and y is returned, so max(NaN,1) is 1 but
		/// max(1,NaN) is NaN; min behaves alike.
		/// </summary>
		public static double max(double x,double y)
		{
			return x>y ? x : y;
		}
		public static double min(double x,double y)
		{
			return x<y ? x : y;
		}
		/// <summary>
		/// For example, ceil(2.3) = -floor(-2.3) = -(-3) = 3.
		/// </summary>
		public static double ceil(double x)
		{
			return - Math.Floor(-x);
		}
		/// <summary>
		/// The base comes first: logn(2,8) = log 8 / log 2 = 3.
		/// </summary>
		public static double logn(double n,double x)
		{
			return Math.Log(x)/Math.Log(n);
		}

		/// <summary>
		/// Divides each p[i] for i=1..8 by z+i−1, since z2 counts down from z+7. It logs that sum
		/// plus p[0] and adds the ln√(2π) constant and the z−0.5 and z+6.5 terms. factorial and
		/// binomial exponentiate this result, so its accuracy bounds theirs.
		/// </summary>
		public static double lngamma(double z)
		{
			double [] p={0.9999999999995183, 676.5203681218835, -1259.139216722289, 771.32342877576739, -176.6150291498386, 12.50734324009056, -0.13857103312965262, 9.9349371139307482e-006, 1.6594701874084622e-007};
		 
			double lsqrt2pi=0.91893853320467273; // Math.Log(Math.Sqrt(2*Math.PI));
			double z1,z2;
			int i;
		 
			z1=0;
			z2=z+7;
			for(i=8;i>=1;i--)
			{
				z1+=p[i]/z2;
				z2--;
			}
			z1+=p[0];
		 
			return (Math.Log(z1)+lsqrt2pi - (z+6.5)) + (z-0.5)*Math.Log(z+6.5);
		}
		/// <summary>
		/// Combines three lngamma values in log space, so no large factorial is ever formed, then
		/// rounds to the nearest integer: binomial(5,2) is exp of a value near ln 10, which rounds
		/// to 10.
		/// </summary>
		public static double binomial(double n,double k)
		{
			return Math.Floor(.5+Math.Exp(lngamma(n+1)-lngamma(k+1)-lngamma(n-k+1)));
		}
		/// <summary>
		/// Negative n gives NaN. Otherwise exp(lngamma(n+1)) is rounded: for n=5 it lands near 120
		/// and floor(.5+…) gives 120. A non-integer n is rounded too, so 2.5 gives 3.
		/// </summary>
		public static double factorial(double n)
		{
			if(n<0)
				return Double.NaN;
			else
				return Math.Floor(.5+Math.Exp(lngamma(n+1)));

		}
		/// <summary>
		/// Hashtable.Add throws on a repeated key, so each name may be added only once; Expr checks
		/// for integral before adding it for that reason.
		/// </summary>
		public FunTable()
		{
			//--special functions
			this.Add("lngamma",new Func1Var("lngamma",new Fun1Var(lngamma)));
			this.Add("binomial",new Func2Var("binomial",new Fun2Var(binomial)));
			//--Standard LIBM functions
			this.Add("sin",new Func1Var("sin",new Fun1Var(Math.Sin)));
			this.Add("cos",new Func1Var("cos",new Fun1Var(Math.Cos)));
			this.Add("tan",new Func1Var("tan",new Fun1Var(Math.Tan)));
			this.Add("cot",new Func1Var("cot",new Fun1Var(cot)));
			this.Add("sec",new Func1Var("sec",new Fun1Var(sec)));
			this.Add("csc",new Func1Var("csc",new Fun1Var(csc)));
			this.Add("log",new Func1Var("log",new Fun1Var(Math.Log)));
			// ln is a second key for Math.Log, stored under the name log; Expr reads a function's
			// name only to spot integral.
			this.Add("ln",new Func1Var("log",new Fun1Var(Math.Log)));
			this.Add("exp",new Func1Var("exp",new Fun1Var(Math.Exp)));
			this.Add("log10",new Func1Var("log10",new Fun1Var(Math.Log10)));
			this.Add("arctan",new Func1Var("arctan",new Fun1Var(Math.Atan)));
			this.Add("arcsin",new Func1Var("arcsin",new Fun1Var(Math.Asin)));
			this.Add("arccos",new Func1Var("arccos",new Fun1Var(Math.Acos)));
			this.Add("arccot",new Func1Var("arccot",new Fun1Var(arccot)));
			this.Add("arcsec",new Func1Var("arcsec",new Fun1Var(arcsec)));
			this.Add("arccsc",new Func1Var("arccsc",new Fun1Var(arccsc)));
			this.Add("abs",new Func1Var("abs",new Fun1Var(Math.Abs)));
			this.Add("sinh",new Func1Var("sinh",new Fun1Var(Math.Sinh)));
			this.Add("cosh",new Func1Var("cosh",new Fun1Var(Math.Cosh)));
			this.Add("tanh",new Func1Var("tanh",new Fun1Var(Math.Tanh)));
			this.Add("coth",new Func1Var("coth",new Fun1Var(coth)));
			this.Add("sech",new Func1Var("sech",new Fun1Var(sech)));
			this.Add("csch",new Func1Var("csch",new Fun1Var(csch)));
			this.Add("arctanh",new Func1Var("arctanh",new Fun1Var(arctanh)));
			this.Add("arcsinh",new Func1Var("arcsinh",new Fun1Var(arcsinh)));
			this.Add("arccosh",new Func1Var("arccosh",new Fun1Var(arccosh)));
			this.Add("arccoth",new Func1Var("arccoth",new Fun1Var(arccoth)));
			this.Add("arcsech",new Func1Var("arcsech",new Fun1Var(arcsech)));
			this.Add("arccsch",new Func1Var("arccsch",new Fun1Var(arccsch)));
			this.Add("sqrt",new Func1Var("sqrt",new Fun1Var(Math.Sqrt)));
			this.Add("floor",new Func1Var("floor",new Fun1Var(Math.Floor)));
			this.Add("ceil",new Func1Var("ceil",new Fun1Var(ceil)));
			this.Add("sign",new Func1Var("sign",new Fun1Var(sign)));
			// Math.Round with one argument rounds halves to even, so round(2.5) is 2 and
			// round(3.5) is 4.
			this.Add("round",new Func1Var("round",new Fun1Var(Math.Round)));
			// These operator entries can also be called by name, since factoid accepts any key
			// followed by a parenthesis: add(1,2) gives 3.
			this.Add("neg",new Func1Var("neg",new Fun1Var(neg)));
			this.Add("factorial",new Func1Var("factorial",new Fun1Var(factorial)));
			this.Add("max",new Func2Var("max",new Fun2Var(max)));
			this.Add("min",new Func2Var("min",new Fun2Var(min)));
			this.Add("logn",new Func2Var("logn",new Fun2Var(logn)));
			this.Add("pow",new Func2Var("pow",new Fun2Var(Math.Pow)));
			this.Add("arctan2",new Func2Var("arctan2",new Fun2Var(Math.Atan2)));
			this.Add("add",new Func2Var("add",new Fun2Var(add)));
			this.Add("subtract",new Func2Var("subtract",new Fun2Var(subtract)));
			this.Add("multiply",new Func2Var("multiply",new Fun2Var(multiply)));
			this.Add("divide",new Func2Var("divide",new Fun2Var(divide)));

		}
	}
}
