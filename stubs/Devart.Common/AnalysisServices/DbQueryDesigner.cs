// Stand-in for the analysis designer's DbQueryDesigner (Devart.Common.AnalysisServices): the
// design-time base of a provider's query designer, bound to the provider's invariant name. The
// designer's editing surface is not rebuilt.
namespace Devart.Common.AnalysisServices
{
  public abstract class DbQueryDesigner
  {
    protected DbQueryDesigner(string providerInvariantName)
    {
      ProviderInvariantName = providerInvariantName;
    }

    /// <summary>The data provider the designer builds its connections and queries with.</summary>
    public string ProviderInvariantName { get; private set; }
  }
}
