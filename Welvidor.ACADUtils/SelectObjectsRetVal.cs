namespace Welvidor.ACADUtils
{
	/// <summary>
	/// The result of ACADUtils.SelectObjects; the values are the same as Zenrobex's SelectorRetVal,
	/// which ElementsSelector casts it to.
	/// </summary>
	public enum SelectObjectsRetVal
	{
		OK = 0,
		Cancelled = 1,
		Error = 2
	}
}
