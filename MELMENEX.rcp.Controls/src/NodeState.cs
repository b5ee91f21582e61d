namespace MELMENEX.rcp.Controls
{
	/// <summary>
	/// Gibt den Zustand einer Sammlung von Datenobjekten an.
	/// </summary>
	public enum NodeState
	{
		/// <summary>
		/// Die Sammlung ist nicht expandiert (die enthaltenen Objekte werden nicht angezeigt).
		/// </summary>
		Collapsed,
		/// <summary>
		/// Die Sammlung ist expandiert (die enthaltenen Objekte werden angezeigt).
		/// </summary>
		Expanded,
		/// <summary>
		/// Der Knoten hat keine Objekte zum Anzeigen.
		/// </summary>
		Neutral
	}
}
