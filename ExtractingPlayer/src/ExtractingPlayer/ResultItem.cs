/*
 * Holds a key-value result record and the callbacks that pass batches of results and status text
 * upward.
 */
namespace ExtractingPlayer
{
  public delegate void OnResultItem(object sender, ResultItem[] results);
  public delegate void OnStatusItem(object sender, string status);
  public struct ResultItem
  {
      public string Key;
      public string Value;
  }
}
