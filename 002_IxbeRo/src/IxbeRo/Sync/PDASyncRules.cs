namespace IxbeRo.Sync
{
  using System.Collections.Generic;

  /// <summary>
  /// Single shared instance through i. The pushed tables come from PushedTable.All.
  /// </summary>
  public class PDASyncRules
  {
    private PDASyncRules() { }
    public static readonly PDASyncRules i = new PDASyncRules();
    public IEnumerable<PushedTable> TablesPushedByPDA
    {
      get { return PushedTable.All; }
    }
  }
}
