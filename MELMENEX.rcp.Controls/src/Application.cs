namespace MELMENEX.rcp.Controls {
  /// <summary>
  /// Konfiguration ist immer nur dargestellte Parameter
  /// </summary>
  public class Application {
    public class Parameter {
      private int v;
      /// <summary>
      /// Backing field only; no checks.
      /// </summary>
      public int Value { get { return v; } set { v = value; } }
    }

    private int init;
    /// <summary>
    /// Backing field only; no checks.
    /// </summary>
    public int Init { get { return init; } set { init = value; } }
  }
}
