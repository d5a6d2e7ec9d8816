extern alias g003;
extern alias g005;
extern alias g010;
using System;
using CyveMex;
using Xunit;

public class CheckerTests
{
	const string QuestionError = "Syntax Error in Question.  Please report this to your instructor.";
	/// <summary>
	/// Extern aliases let three assemblies that each define GraphChecker be loaded side by side.
	/// </summary>
	static readonly Checker c003 = new g003::GraphChecker();
	static readonly Checker c005 = new g005::GraphChecker();
	static readonly Checker c010 = new g010::GraphChecker();
	static readonly Checker sample = new SampleChecker();

	[Fact]
	public void Graph003PointWithinTolerance()
	{
		// Both differences (0.034 and 0.04) are within 0.2; -2.5 is 0.5 away and fails.
		Assert.Equal("true", c003.Check("-2.034,0.96", "-2,1", "0.2"));
		Assert.Equal("false", c003.Check("-2.5,1", "-2,1", "0.2"));
		// A point typed in brackets is split into "(1" and "9)", which must not reshape the formula.
		Assert.Equal(QuestionError, c003.Check("(1,9)", "1,3", "0.01"));
	}

	[Fact]
	public void Graph003TwoPointsOnLine()
	{
		// Read as x - y + 1 = 0, both (0,1) and (1,2) give 0; (1,3) gives -1.
		Assert.Equal("true", c003.Check2("0,1,1,2", "1,-1,1", "0.01"));
		Assert.Equal("false", c003.Check2("0,1,1,3", "1,-1,1", "0.01"));
	}

	[Fact]
	public void Graph003VertexPointAndReflection()
	{
		// Read as x^2 - 4x + y = 0, i.e. y = 4x - x^2: vertex (2,4) and (3,3) both fit.
		Assert.Equal("true", c003.Check3("2,4,3,3", "1,-4,0,1", "0.01"));
		Assert.Equal("false", c003.Check3("2,5,3,3", "1,-4,0,1", "0.01"));
		// y = (x-1.5)^2 with vertex (1.5,0) and point (2.5,1), where the decimal separator is a comma.
		DalnoVexTests.InGerman(() => Assert.Equal("true", c003.Check3("1.5,0,2.5,1", "1,-3,2.25,-1", "0.01")));
	}

	[Fact]
	public void Graph003FourPointsOnTwoLines()
	{
		// Second line x + y - 2 = 0 passes (0,2) and (2,0); (2,1) gives 1 and fails.
		Assert.Equal("true", c003.Check4("0,1,1,2,0,2,2,0", "1,-1,1,1,1,-2", "0.01"));
		Assert.Equal("false", c003.Check4("0,1,1,2,0,2,2,1", "1,-1,1,1,1,-2", "0.01"));
	}

	[Fact]
	public void Graph003EleventhValue()
	{
		// Ten leading 9s do not cause a failure; 5.05 is within 0.1 of 5, while 6 is not.
		Assert.Equal("true", c003.Check5("9,9,9,9,9,9,9,9,9,9,5.05", "5", "0.1"));
		Assert.Equal("false", c003.Check5("5,5,5,5,5,5,5,5,5,5,6", "5", "0.1"));
	}

	[Fact]
	public void Graph005Checks()
	{
		// A difference of exactly 0.5 with tolerance 0.5 passes, so the bound is inclusive.
		Assert.Equal("true", c005.Check("1,2", "1,2.5", "0.5"));
		Assert.Equal("false", c005.Check("1,2", "1,3", "0.5"));
		// This checker reports numbered syntax errors rather than the shared question message.
		Assert.StartsWith("Syntax Error 2 in Question", c005.Check("(1,9)", "1,3", "0.01"));
		Assert.Equal("true", c005.Check2("0,1,1,2", "1,-1,1", "0.01"));
		Assert.Equal("false", c005.Check2("0,1,1,3", "1,-1,1", "0.01"));
		Assert.Equal("true", c005.Check3("2,4,3,3", "1,-4,0,1", "0.01"));
		Assert.Equal("false", c005.Check3("2,4,3,4", "1,-4,0,1", "0.01"));
		DalnoVexTests.InGerman(() => Assert.Equal("true", c005.Check3("1.5,0,2.5,1", "1,-3,2.25,-1", "0.01")));
	}

	[Fact]
	public void Graph010Checks()
	{
		Assert.Equal("true", c010.Check("-2.034,0.96", "-2,1", "0.2"));
		Assert.Equal("false", c010.Check("-2.3,0.96", "-2,1", "0.2"));
		Assert.Equal(QuestionError, c010.Check("(1,9)", "1,3", "0.01"));
		Assert.Equal("true", c010.Check2("0,1,1,2", "1,-1,1", "0.01"));
		Assert.Equal("false", c010.Check2("0,1.5,1,2", "1,-1,1", "0.01"));
	}

	[Fact]
	public void SampleTwoIndependentPerpendicularVectors()
	{
		// Rejected cases: a parallel pair, a vector along (0,0,1), and a zero vector.
		Assert.Equal("true", sample.Check("1,0,0,0,1,0", "3,0,0,1", "0.001"));
		Assert.Equal("false", sample.Check("1,0,0,2,0,0", "3,0,0,1", "0.001"));
		Assert.Equal("false", sample.Check("1,0,0,0,0,1", "3,0,0,1", "0.001"));
		Assert.Equal("false", sample.Check("1,0,0,0,0,0", "3,0,0,1", "0.001"));
	}

	[Fact]
	public void SampleCountOfIndependentVectors()
	{
		// Vectors (1,0,0), (0,1,0), (1,1,0) span only two dimensions, so "2" is right and "3"
		// wrong.
		Assert.Equal("true", sample.Check2("2", "3,1,0,0,0,1,0,1,1,0", "0.001"));
		Assert.Equal("false", sample.Check2("3", "3,1,0,0,0,1,0,1,1,0", "0.001"));
	}

	[Fact]
	public void WrongFieldCountsAreQuestionErrors()
	{
		Assert.Equal(QuestionError, c003.Check("1,2,3", "1,2", "0.1"));
		Assert.Equal(QuestionError, c003.Check4("0,1,1,2", "1,-1,1,1,1,-2", "0.1"));
		Assert.Equal(QuestionError, c005.Check3("2,4,3", "1,-4,0,1", "0.1"));
		Assert.StartsWith("Syntax Error 1 in Question", c005.Check("1", "1,2", "0.1"));
		Assert.Equal(QuestionError, c010.Check2("0,1", "1,-1,1", "0.1"));
		// The sample checker answers a bad field count with the short "Syntax Error".
		Assert.Equal("Syntax Error", sample.Check("1,0,0", "3,0,0,1", "0.1"));
	}

	[Fact]
	public void UnparsableAttemptIsQuestionError()
	{
		Assert.StartsWith(QuestionError, c003.Check("1+,2", "1,2", "0.1"));
		Assert.Equal(QuestionError, c003.Check2("0,1,(1,2", "1,-1,1", "0.1"));
		Assert.Equal(QuestionError, c005.Check2("0,1,1,2)", "1,-1,1", "0.1"));
	}

	[Fact]
	public void NonNumericParsedFieldIsSyntaxError()
	{
		Assert.Equal("Syntax Error", c003.Check3("a,4,3,3", "1,-4,0,1", "0.01"));
		Assert.Equal("Syntax Error", c005.Check3("2,4,x,3", "1,-4,0,1", "0.01"));
		Assert.Equal("Syntax Error", sample.Check("1,0,0,0,1,0", "3,0,0,1", "tol"));
		Assert.Equal("Syntax Error", sample.Check2("1", "two,1,0", "0.1"));
	}

	[Fact]
	public void HostLoadsPluginAndPrintsCheckResult()
	{
		string plugin = typeof(SampleChecker).Assembly.Location;
		// The test assembly itself serves as the plugin because SampleChecker is compiled into it.
		Assert.Equal("true", AppTests.RunMain("CheckerHost", plugin, "2", "1", "1,3", "0.1"));
	}
}
