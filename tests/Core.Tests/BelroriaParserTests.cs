using System;
using BelroriaParser;
using Xunit;

public class BelroriaParserTests
{
	/// <summary>
	/// xUnit builds a new class instance per test, so parser state carries between Run calls only
	/// within one test.
	/// </summary>
	readonly Parser parser = new Parser();

	string Run(string line)
	{
		parser.Parse(line, 1, 1);
		// A failed parse is never evaluated; Run then returns the error message instead of the
		// result.
		if (!parser.Error)
			parser.EvaluatePostfix();
		return parser.Error ? parser.ErrorMessage : parser.Result.ToString();
	}

	[Fact]
	public void VariableCarriesOverToLaterLines()
	{
		Assert.Equal("3", Run("x=3"));
		Assert.Equal("6", Run("x*2"));
		Assert.Contains("x", parser.Var_Name.ToArray());
		Assert.Contains(3.0, parser.Var_Value.ToArray());
	}

	[Fact]
	public void OperatorsAndPrecedence()
	{
		Assert.Equal("9", Run("7%3+2^3"));
		Assert.Equal("7", Run("1+2*3"));
		Assert.Equal("2.5", Run("10/4"));
		Assert.Equal("-4", Run("1-2-3"));
		// Result is compared as a number because ToString would print a comma here; "2.5" must
		// still parse as two and a half.
		DalnoVexTests.InGerman(() => { Run("2.5*2"); Assert.Equal(5, parser.Result); });
	}

	[Fact]
	public void FunctionsWithOneAndTwoArguments()
	{
		Assert.Equal("3", Run("logn(2,8)"));
		Assert.Equal("3.14", Run("round(3.14159,2)"));
		Assert.Equal("10", Run("combin(5,2)"));
		Assert.Equal(Math.Atan2(1, 2).ToString(), Run("arctan2(1,2)"));
		Assert.Equal("7", Run("max(2,7)"));
		Assert.Equal("2", Run("sqrt(4)"));
	}

	[Fact]
	public void InverseHyperbolicSecantAndCosecant()
	{
		Assert.Equal(Math.Log((1 + Math.Sqrt(0.75)) / 0.5), double.Parse(Run("arcsech(0.5)")), 12);
		Assert.Equal(Math.Log((1 + Math.Sqrt(5)) / 2), double.Parse(Run("arccsch(2)")), 12);
		Assert.Equal(-Math.Log((1 + Math.Sqrt(5)) / 2), double.Parse(Run("arccsch(-2)")), 12);
	}

	[Fact]
	public void UnaryMinus()
	{
		Assert.Equal("-6", Run("2*-3"));
		// -2^2 gives -4, so unary minus binds looser than ^, while a minus right after ^ still
		// forms the exponent.
		Assert.Equal("-4", Run("-2^2"));
		Assert.Equal("0.5", Run("2^-1"));
	}

	[Fact]
	public void FactorialAndFractions()
	{
		Assert.Equal("6", Run("3!"));
		// The message is matched verbatim, including its double space.
		Assert.Contains("Factorial is not  defined on fractions.", Run("2.5!"));
	}

	[Fact]
	public void DivideByZero()
	{
		Assert.Contains("Error: Divide by Zero.", Run("1/0"));
	}

	[Fact]
	public void BracketAndValueErrorsWithPositions()
	{
		// Messages carry HTML breaks and non-breaking spaces, so the expected text must match
		// character for character.
		Assert.Contains("bracket mismatch!!<br />Ans_Part:&nbsp;1&nbsp;&nbsp;Position:&nbsp;2.", Run("1+2)"));
		Assert.Contains("bracket mismatch!!<br />Ans_Part:&nbsp;1&nbsp;&nbsp;Position:&nbsp;0.", Run("((1)"));
		Assert.Contains("No Values!!<br />Ans_Part:&nbsp;1&nbsp;&nbsp;Position:&nbsp;3.", Run("2*()"));
		Assert.Contains("Invalid syntax!!<br />Ans_Part:&nbsp;1&nbsp;&nbsp;Position:&nbsp;3.", Run("1.2.3+4"));
	}

	[Fact]
	public void AssigningToPiIsRefused()
	{
		Assert.Contains("Cannot assign a value to the constantpi!", Run("pi=3"));
	}

	[Fact]
	public void ReusedParserForgetsSignAndBrackets()
	{
		Assert.Equal("-1", Run("-(1)"));
		// A sign or open bracket left by the previous line must not leak into this one.
		Assert.Equal("5", Run("2+3"));
		Assert.True(Run("(2+").Length > 0 && parser.Error);
		// After the unclosed "(2+" failed, the same parser must still read a fresh line correctly.
		Assert.Equal("5", Run("2+3"));
	}
}
