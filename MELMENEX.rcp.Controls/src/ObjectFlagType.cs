namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Gibt den Typ einer Objektanzeige an.
	/// </summary>
	internal enum ObjectFlagType
	{
		/// <summary>Der Objektflag steht für ein normales Kommunikationszobjekt, d.h. ein Dualobjekt.</summary>
		Communication,
		/// <summary>Der Objektflag steht für ein Datentelegramm. Dies ist ein reines Leseobjekt.</summary>
		Read,
		/// <summary>Der Objektflag steht für ein Signaltelegramm. Dies ist ein reines Schreibobjekt.</summary>
		Write,
		/// <summary>Der Objektflag steht für ein Ereignistelegramm und ist reservierten Ereignisfunktionen vorbehalten.</summary>
		Send,
		/// <summary>Der Objektflag steht für ein Empfangstelegramm. Dies ist ein reines Schreibobjekt.</summary>
		Receive,
		/// <summary>Der Objektflag steht für ein Statustelegramm.</summary>
		StateRequest
	}
}
