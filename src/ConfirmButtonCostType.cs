/// <summary>
/// Three cost kinds a confirm button can carry: Free, Blue or Yellow.
/// </summary>
public enum ConfirmButtonCostType
{
	Free,
	Blue,
	Yellow
}
