namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// The key store class namespace.
    /// </summary>
    class NamespaceDoc
    {
    }
}
