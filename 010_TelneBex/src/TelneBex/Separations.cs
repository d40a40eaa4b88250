namespace TelneBex
{
  /// <summary>
  /// Summary description for Separations.
  /// </summary>
  public class Separations
  {
    /// <summary>
    /// Defaults to disabled with an empty name, matching an element saved without changes.
    /// </summary>
    public bool Enabled = false;
    public string Name = string.Empty;
  }
}
