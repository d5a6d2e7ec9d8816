using System;

namespace DalnoVex
{
	/// <summary>
	/// Small console demo that parses and evaluates a sample expression.
	/// </summary>
	class Test
	{
		static void Main()
		{
			FunTable fts=new FunTable();
			// Raises sin(x) to the power cos(x)+5 and adds |-2|. parse prints 1 on success, or a
			// negative position on failure.
			Expr expr=new Expr("|sin^(cos(x)+5)(x)|+ |-2|",fts);
			Console.WriteLine(expr.parse());
			expr.SetVar("x",3);
			Console.WriteLine(expr.eval());
		}
	}
}
