// Body and bike are coupled, thus all categories are defined in one unique enumeration
public enum EBikeAppearance
{
	wipe3,
	wipe5,
	wipe7,
	tasty,
	nuggets,
	classic,
	/// <summary>
	/// Members take implicit integer values by position, so inserting earlier members renumbers
	/// these.
	/// </summary>
	not_applicable,
	not_defined
}
