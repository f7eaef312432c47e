// Body and bike are coupled, thus all categories are defined in one unique enumeration
public enum EBikerBody
{
	free,
	blue,
	yellow,
	red,
	/// <summary>
	/// Values are implicit by position; adding members above not_defined changes its integer.
	/// </summary>
	not_defined
}
