// Stand-in, compiled into 003: Mono 6.8's RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup runs
// neither delegate, so the calls in CryptoOps/SecurePasswordOperations.cs bind to this class
// instead. It runs the code, then the cleanup in a finally block, as the framework does.
using System;

namespace au.gov.aldetix.auth.CryptoOps
{
    internal static class RuntimeHelpers
    {
        public static void PrepareConstrainedRegions()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        }

        public static void ExecuteCodeWithGuaranteedCleanup(System.Runtime.CompilerServices.RuntimeHelpers.TryCode code,
            System.Runtime.CompilerServices.RuntimeHelpers.CleanupCode backoutCode, object userData)
        {
            bool exceptionThrown = true;
            try
            {
                code(userData);
                exceptionThrown = false;
            }
            finally
            {
                backoutCode(userData, exceptionThrown);
            }
        }
    }
}
