namespace MelvoTec
{
	/// <summary>
	/// Instance methods that forward directly to the Visual Basic runtime's Rnd and Randomize.
	/// </summary>
	public class VBMath
	{
        public float VBRnd()
        {
            return Microsoft.VisualBasic.VBMath.Rnd();
        }
        /// <summary>
        /// A negative x returns a value fixed by that seed, zero repeats the last value, and
        /// positive x returns the next one.
        /// </summary>
        public float VBRnd(float x)
        {
            return Microsoft.VisualBasic.VBMath.Rnd(x);
        }

        public void VBRandomize()
        {
            Microsoft.VisualBasic.VBMath.Randomize();
        }
        public void VBRandomize(float x)
        {
            Microsoft.VisualBasic.VBMath.Randomize(x);
        }
    }
}
