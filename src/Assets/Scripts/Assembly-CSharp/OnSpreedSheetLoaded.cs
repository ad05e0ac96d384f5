/// <summary>
/// Callback type that takes a loaded GstuSpreadSheet and returns nothing.
/// </summary>
public delegate void OnSpreedSheetLoaded(GoogleSheetsToUnity.GstuSpreadSheet sheet);
