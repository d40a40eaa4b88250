/*
 * Signatures for the search control's events: each new batch of results, status text, and the full
 * list of results at a natural finish.
 */
namespace EvvaNix
{
  using ExtractingPlayer;
  public delegate void OnNewResult(object sender, ResultItem[] elemItem);
  public delegate void OnStatus(object sender, string status);
  public delegate void OnNaturalyFinished(object sender, System.Collections.ArrayList results);
}
