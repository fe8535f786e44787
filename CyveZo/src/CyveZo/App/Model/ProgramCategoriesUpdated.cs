namespace CyveZo.App.Model
{
	/// <summary>Reports that the categories of an instrument's program slots changed.</summary>
	public delegate void ProgramCategoriesUpdated();
}
