/*
 * Three render options numbered 0 to 2, matching Google Sheets render settings.
 */
namespace GoogleSheetsToUnity
{
	public enum ValueRenderOption
	{
		UnformattedValue,
		FormattedValue,
		Formula
	}
}
