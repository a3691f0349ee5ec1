namespace au.gov.aldetix.auth.KeyStore.Exceptions
{
    /// <summary>
    /// The key store system exceptions namespace.
    /// </summary>
    class NamespaceDoc
    {
    }
}
