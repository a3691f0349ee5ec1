/*
 * Every keystore call goes through the zero-argument CommonKeyStoreMethod. The one- and
 * two-argument overloads only capture their arguments in a closure and hand it to that path, so
 * the lock and exception handling are written once. The lock object is supplied by the caller, so
 * all wrappers given the same object are serialised against each other.
 */
using System;
using System.Globalization;
using au.gov.aldetix.auth.Exceptions;
using au.gov.aldetix.auth.KeyStore.Exceptions;
using Common.Logging;

namespace au.gov.aldetix.auth.KeyStore
{
    /// <summary>
    /// Runs a TorlaNoImpl method under TorlaNo's rules: an AldetixException passes through, any
    /// other is wrapped in UnknownKeyStoreException, each logged when its flag is on, and the call
    /// holds the lock when locking is on.
    /// </summary>
    internal class TorlaNoCommonMethod
    {
        private readonly ILog _log;
        private readonly bool _logOnAldetixException;
        private readonly bool _logOnException;
        private readonly bool _locking;
        /// <summary>
        /// Read only when _locking is true. Any wrapper built with the same object shares this
        /// lock.
        /// </summary>
        private readonly object _syncRoot;

        public TorlaNoCommonMethod(ILog log, bool logOnAldetixException, bool logOnException, bool locking, object syncRoot)
        {
            _log = log;
            _logOnAldetixException = logOnAldetixException;
            _logOnException = logOnException;
            _locking = locking;
            _syncRoot = syncRoot;
        }

        public TResult CommonKeyStoreMethod<TResult>(Func<TResult> method)
        {
            try
            {
                if (_locking)
                {
                    lock (_syncRoot)
                    {
                        return method();
                    }
                }
                // Without locking the delegate runs directly, so concurrent calls can overlap.
                return method();
            }
            catch (AldetixException ex)
            {
                if (_logOnAldetixException)
                {
                    _log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
                }
                // A bare throw rethrows the same AldetixException with its original stack trace,
                // so callers see it exactly as if there were no wrapper.
                throw;
            }
            catch (Exception ex)
            {
                if (_logOnException)
                {
                    _log.Trace(CultureInfo.CurrentCulture, m => m(ex.Message));
                }
                // This clause must stay after the AldetixException clause; otherwise it would also
                // wrap AldetixException. The original exception is kept as the inner exception.
                throw new UnknownKeyStoreException(null, ex);
            }
        }

        public TResult CommonKeyStoreMethod<TResult, T1>(Func<T1, TResult> method, T1 arg1)
        {
            // The closure captures arg1 so that the zero-argument overload applies the lock and
            // the exception rules.
            return CommonKeyStoreMethod(() => method(arg1));
        }

        public TResult CommonKeyStoreMethod<TResult, T1, T2>(Func<T1, T2, TResult> method, T1 arg1, T2 arg2)
        {
            return CommonKeyStoreMethod(() => method(arg1, arg2));
        }
    }
}
