/*
 * Reports the version of the executing assembly as a dotted string read from its assembly name.
 */
namespace au.gov.aldetix.auth.Attribute
{
    using System;
    using System.Reflection;

        public static class VersionOfKeyStoreAttributeAssembly
        {
            public static string Value()
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }
}
