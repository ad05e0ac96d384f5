/*
 * Two-value choice between Rows (0) and Columns (1).
 */
namespace GoogleSheetsToUnity
{
	public enum Dimension
	{
		Rows,
		Columns
	}
}
