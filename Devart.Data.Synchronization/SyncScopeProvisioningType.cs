namespace Devart.Data.Synchronization
{
  /// <summary>What a scope provisioning creates: the scope, which is also the default.</summary>
  public enum SyncScopeProvisioningType
  {
    Scope,
    Default = Scope
  }
}
