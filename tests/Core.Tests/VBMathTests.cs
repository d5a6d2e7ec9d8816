using MelvoTec;
using Xunit;

public class VBMathTests
{
	readonly VBMath rnd = new VBMath();

	[Fact]
	public void NegativeArgumentRestartsSequence()
	{
		// A negative argument reseeds, so the same two values follow each reseed with -3.
		rnd.VBRnd(-3);
		float a = rnd.VBRnd(), b = rnd.VBRnd();
		rnd.VBRnd(-3);
		Assert.Equal(a, rnd.VBRnd());
		Assert.Equal(b, rnd.VBRnd());
	}

	[Fact]
	public void ZeroRepeatsLastValue()
	{
		float last = rnd.VBRnd();
		Assert.Equal(last, rnd.VBRnd(0));
	}

	[Fact]
	public void RandomizeChangesFollowingSequence()
	{
		rnd.VBRnd(-1);
		rnd.VBRandomize(1);
		float a = rnd.VBRnd();
		rnd.VBRnd(-1);
		rnd.VBRandomize(7);
		Assert.NotEqual(a, rnd.VBRnd());
		rnd.VBRnd(-1);
		rnd.VBRandomize(1);
		// Same reseed plus same randomize value reproduces the earlier draw.
		Assert.Equal(a, rnd.VBRnd());
	}
}
