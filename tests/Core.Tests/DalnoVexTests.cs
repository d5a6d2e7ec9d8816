using System;
using System.Globalization;
using System.Threading;
using DalnoVex;
using Xunit;

public class DalnoVexTests
{
	/// <summary>
	/// NaN means "leave x unset", so a test cannot pass NaN as x. parse returns 1 on success.
	/// </summary>
	static double Eval(string text, double x = double.NaN)
	{
		Expr e = new Expr(text, new FunTable());
		Assert.Equal(1, e.parse());
		if (!double.IsNaN(x))
			e.SetVar("x", x);
		return e.eval();
	}

	/// <summary>Runs a check where the decimal separator is a comma.</summary>
	public static void InGerman(Action check)
	{
		// Restored in finally so a failing check does not leave de-DE on the thread for later
		// tests.
		CultureInfo saved = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		try { check(); }
		finally { Thread.CurrentThread.CurrentCulture = saved; }
	}

	[Fact]
	public void DemoExpressionGivesOneThenItsValue()
	{
		Expr expr = new Expr("|sin^(cos(x)+5)(x)|+ |-2|", new FunTable());
		Assert.Equal(1, expr.parse());
		expr.SetVar("x", 3);
		Assert.Equal("2.00038890531215", expr.eval().ToString());
	}

	[Fact]
	public void PrecedenceAndLeftAssociation()
	{
		Assert.Equal(-4, Eval("1-2-3"));
		Assert.Equal(9, Eval("2^3+1"));
		Assert.Equal(7, Eval("1+2*3"));
		Assert.Equal(2, Eval("8/2/2"));
	}

	[Fact]
	public void LeadingMinusAppliesToFirstTermOnly()
	{
		Assert.Equal(1, Eval("-2+3"));
		Assert.Equal(-6, Eval("-2*3"));
	}

	[Fact]
	public void ImpliedMultiplication()
	{
		Assert.Equal(10, Eval("2x", 5));
		Assert.Equal(6, Eval("2(3)"));
	}

	[Fact]
	public void BarsAreAbsAndSquareBracketsFloor()
	{
		Assert.Equal(3, Eval("|1-4|"));
		// Floor of -2.5 is -3, not the truncated -2.
		Assert.Equal(-3, Eval("[-2.5]"));
		Assert.Equal(4, Eval("{1+1}*2"));
	}

	[Fact]
	public void FactorialAndItsChain()
	{
		Assert.Equal(6, Eval("3!"));
		// 3!! is (3!)! = 720, not a double factorial.
		Assert.Equal(720, Eval("3!!"));
	}

	[Fact]
	public void FunctionPowerComesBeforeArguments()
	{
		// sin^2(x) means (sin x)^2: the power is read before the argument list.
		Assert.Equal(Math.Pow(Math.Sin(2), 2), Eval("sin^2(x)", 2), 12);
	}

	[Fact]
	public void WrongArgumentCountAndUnclosedBracketFail()
	{
		Assert.True(new Expr("max(1)", new FunTable()).parse() < 0);
		Assert.True(new Expr("sin(1,2)", new FunTable()).parse() < 0);
		Assert.True(new Expr("(1+2", new FunTable()).parse() < 0);
		Assert.True(new Expr("1+", new FunTable()).parse() < 0);
	}

	[Fact]
	public void UnsetVariableIsNaN()
	{
		Assert.True(double.IsNaN(Eval("y+1")));
	}

	[Fact]
	public void IntegralIsExactForSquareAndRestoresX()
	{
		Expr e = new Expr("integral(x^2,0,3)+x", new FunTable());
		Assert.Equal(1, e.parse());
		e.SetVar("x", 100);
		// The integral of x^2 over 0..3 is 9, plus x = 100; x, used as the integration variable,
		// must be back to 100 afterwards.
		Assert.Equal(109, e.eval(), 9);
		Assert.Equal(100, e.GetVar("x"));

		// A second Expr on the same table integrates over its own variables.
		FunTable ft = new FunTable();
		// The first Expr exists only so that a second one shares the table; with y = 3 the
		// integral of 3x over 0..2 is 6.
		new Expr("1", ft);
		Expr second = new Expr("integral(x*y,0,2)", ft);
		Assert.Equal(1, second.parse());
		second.SetVar("y", 3);
		Assert.Equal(6, second.eval(), 9);
	}

	[Fact]
	public void LexReadsConstantsAndExponents()
	{
		Assert.Equal(Math.PI, Eval("pi"));
		Assert.Equal(Math.E, Eval("e"));
		Assert.True(double.IsNaN(Eval("nan")));
		Assert.True(double.IsNaN(Eval("dne")));
		Assert.Equal(double.PositiveInfinity, Eval("infinity"));
		Assert.Equal(1500, Eval("1.5e3"));
		Assert.Equal(0.025, Eval("2.5E-2"));
		InGerman(() => Assert.Equal(2.5, Eval("2.5")));
	}
}
