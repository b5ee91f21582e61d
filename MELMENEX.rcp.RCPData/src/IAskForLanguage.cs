namespace MELMENEX.rcp.RCPData
{
	/// <summary>
	/// Zugriff beim RCP einen aktuelle Spracheinstellung oder insgesamt ein Sprache einstellungen
	/// anzufragen
	/// </summary>
	public interface IAskForLanguage
	{
		string SelectLanguage();
		bool IsLanguageInstalled(string cultureName);
	}
}
