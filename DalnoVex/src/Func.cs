using System;

namespace DalnoVex
{
	/// <summary>
	/// Definitions for the functions associated with an belroria parse 
	/// expression.
	/// </summary>
	public delegate double Fun1Var(double x);
	public delegate double Fun2Var(double x,double y);
	/// <summary>
	/// The first argument stays an unevaluated node so the callee can evaluate it many times, as
	/// the integral does with different values of x.
	/// </summary>
	public delegate double Fun3Var(Node x,double y,double z);

	/// <summary>
	/// This is the function base class.  All others will derive from this.
	/// </summary>
	public class Func
	{
		public string name;
		/// <summary>
		/// The parser checks this against the number of arguments written, and a call with a
		/// different count becomes an error node.
		/// </summary>
		public int nvar;//--the number of variables it takes in
			
		public Func()
		{
			
		}
	}
	/// <summary>
	/// This is a 1 variable function.  
	/// </summary>
	public class Func1Var:Func
	{
		public Fun1Var eval;
		public Func1Var(string name,Fun1Var eval)
		{
			this.name=name;
			nvar=1;
			this.eval=eval;
		}
	}
	/// <summary>
	/// This is a 2 variable function.
	/// </summary>
	public class Func2Var:Func
	{
		public Fun2Var eval;
		public Func2Var(string name,Fun2Var eval)
		{
			this.name=name;
			nvar=2;
			this.eval=eval;
		}
	}
	/// <summary>
	/// This is a 3 variable function.  It requires a node on the first 
	/// variable in order for functions like an integral to be evaluated
	/// </summary>
	public class Func3Var:Func
	{
		public Fun3Var eval;
		public Func3Var(string name,Fun3Var eval)
		{
			this.name=name;
			nvar=3;
			this.eval=eval;
		}
	}
}
