namespace au.gov.aldetix.auth.Cfg
{
    /// <summary>
    /// Cfg Namespace
    /// </summary>
    class NamespaceDoc
    {
    }
}
