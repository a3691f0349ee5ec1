namespace au.gov.aldetix.auth.Exceptions
{
    /// <summary>
    /// The 'Exceptions' namespace.
    /// </summary>
    class NamespaceDoc
    {
    }
}
