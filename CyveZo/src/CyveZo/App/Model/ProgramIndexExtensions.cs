namespace CyveZo.App.Model
{
	public static class ProgramIndexExtensions
	{
		/// <summary>The slot number for reports; no program gives the value of <see cref="ProgramIndex.None"/>.</summary>
		public static uint ToUInt(this ProgramIndex? programIndex) => unchecked((uint)(int)(programIndex ?? ProgramIndex.None));
	}
}
