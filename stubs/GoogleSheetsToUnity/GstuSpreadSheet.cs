// Stand-in for GoogleSheetsToUnity.GstuSpreadSheet (Google Sheets import package; only named in a delegate).
namespace GoogleSheetsToUnity
{
    public class GstuSpreadSheet
    {
    }
}
