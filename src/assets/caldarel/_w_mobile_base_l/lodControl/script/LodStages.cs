/// <summary>
/// Undefined is zero and the default; Near to Farest follow in order.
/// </summary>
public enum LodStages
{
	Undefined,
	Near,
	Medium,
	Far,
	Farest
}
