/*
 * Member names match Google Sheets API valueInputOption values exactly.
 */
namespace GoogleSheetsToUnity
{
	public enum ValueInputOption
	{
		RAW,
		USER_ENTERED
	}
}
