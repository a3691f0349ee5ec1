/*
 * Tracks credential renewal requests by alias and moves each one through its statuses: New, then
 * Sent, then Received or Processed, then PendingSave, with SendError and ReceiveError as side
 * branches. The request dictionary and the two alias lists are shared state, guarded by _syncRoot,
 * because a pool thread and callers touch them at the same time. In asynchronous mode a persistent
 * pool thread loops once a second, calling save, process and receive in turn. Otherwise NewRequest
 * runs a fixed process/receive/save sequence, either on a pool thread or inline. Subclasses supply
 * Send, and Receive if needed; a non-null Send result is parsed at once, otherwise a later poll
 * calls Receive with null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Threading;
using au.gov.aldetix.auth.CryptoOps;
using au.gov.aldetix.auth.KeyStore.Exceptions;
using Common.Logging;

namespace au.gov.aldetix.auth.KeyStore
{
    public abstract class AldetixRequester
    {
        private static readonly ILog _log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Guards the dictionary and both alias lists; every read or write of them takes this lock.
        /// </summary>
        private readonly object _syncRoot = new object();

        private ISerializableStoreExt _store;
        /// <summary>
        /// Holds every request ever added, keyed by credential alias. Entries leave only through
        /// Clear, so a later request for the same alias finds the existing entry.
        /// </summary>
        private Dictionary<string, AldetixCredentialRequest> _aldetixCredentialRequestCollection = new Dictionary<string, AldetixCredentialRequest>();
        /// <summary>
        /// Aliases that ProcessRequests still drives; an alias leaves this list once its request is
        /// Processed or ReceiveError.
        /// </summary>
        private List<string> _newRequests = new List<string>();
        /// <summary>
        /// Aliases whose requests are Processed and waiting for SaveRequests to mark them
        /// PendingSave.
        /// </summary>
        private List<string> _processedRequests = new List<string>();
        /// <summary>
        /// True when renewal runs on pool threads, as read from the store config.
        /// </summary>
        private bool _threaded;
        /// <summary>
        /// True only when the persistent loop was started; it makes NewRequest leave all processing
        /// to that loop.
        /// </summary>
        private bool _threadRunning;

        /// <summary>
        /// Private, so every subclass must pass a store through the protected constructor.
        /// </summary>
        private AldetixRequester()
        {
        }

        protected AldetixRequester(ISerializableStore store)
        {
            // Config, Id, IsKeyStoreValid and SaveLastLoaded are all reached through the extended
            // interface.
            _store = store as ISerializableStoreExt;
            _threaded = _store.Config.InitKeyStoreRenewalMode == RenewalMode.Asynchronous;
            if (_threaded)
            {
                // Set before the work item is queued, so a NewRequest arriving during startup
                // already defers to the loop.
                _threadRunning = true;
                ThreadPool.QueueUserWorkItem(PersistantThreadJob);
            }
        }

        protected static ILog Logger
        {
            get { return _log; }
        }

        protected static string Seperator
        {
            get { return "; "; }
        }

        protected ISerializableStore Store
        {
            get { return _store; }
        }

        /// <summary>
        /// Runs for the life of the requester and checks the key store about once a second. When
        /// the store is valid, it saves first, then processes, then receives. Because saving comes
        /// first, a request processed in one pass is marked PendingSave on the next pass.
        /// </summary>
        private void PersistantThreadJob(Object stateInfo)
        {
            while (true)
            {
                try
                {
                    Thread.Sleep(1000);
                    if (Thread.CurrentThread.IsAlive && CanProcess())
                    {
                        if (Thread.CurrentThread.IsAlive) SaveRequests();

                        if (Thread.CurrentThread.IsAlive) ProcessRequests();

                        if (Thread.CurrentThread.IsAlive) ReceiveResponse();
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (ThreadInterruptedException)
                {
                    // This might happen (due to the .Sleep()).
                    break;
                }
                catch (RenewalException rExcept)
                {
                    _log.Error("Auto-renew processing raised an exception on the background thread.", rExcept);
                    // Don't generally halt processing due to an exception, but log and carry on.
                }
                catch (Exception e)
                {
                    // Any exception other than RenewalException leaves the loop, so background
                    // renewal stops for this requester.
                    throw new InternalCodeException("Renewal processing raised an unknown exception for " + _store.Id + ".", e);
                }
            }
        }

        /// <summary>
        /// Runs one pass in which each step settles statuses left by the step before. The first
        /// process call sends New requests, and receiving polls one pending response. The second
        /// process call moves Received requests to the processed list, and saving marks them
        /// PendingSave and persists the store.
        /// </summary>
        private void ThreadJob(Object stateInfo)
        {
            // This is a once off background thread dedicated to auto-renewal processing
            // to reduce client app performance impact.
            try
            {
                if (Thread.CurrentThread.IsAlive && CanProcess())
                {
                    if (Thread.CurrentThread.IsAlive) ProcessRequests();

                    if (Thread.CurrentThread.IsAlive) ReceiveResponse();

                    if (Thread.CurrentThread.IsAlive) ProcessRequests();

                    if (Thread.CurrentThread.IsAlive) SaveRequests();

                    if (Thread.CurrentThread.IsAlive) ProcessRequests();
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (ThreadInterruptedException)
            {
            }
            catch (Exception e)
            {
                throw new RenewalException("Renewal processing raised an unknown exception.", e);
            }
        }

        #region Processing

        /// <summary>
        /// AddRequest returning false for an alias already in progress does not stop the processing
        /// below. Worked example, synchronous mode, with a Send that returns its response: the
        /// first ProcessRequests sends and parses it, leaving the request Received. The second
        /// moves it to _processedRequests, and SaveRequests marks it PendingSave without calling
        /// SaveLastLoaded.
        /// </summary>
        internal void NewRequest(AldetixCredentialImpl cred, SecureString password)
        {
            AddRequest(cred, password);
            if (_threadRunning) return;

            if (_threaded)
            {
                ThreadPool.QueueUserWorkItem(ThreadJob);
            }
            else
            {
                ProcessRequests();
                ReceiveResponse();
                ProcessRequests();
                SaveRequests();
                ProcessRequests();
            }
        }

        /// <summary>
        /// Drops all tracking state in one locked step, so callers never see the dictionary and the
        /// lists out of step.
        /// </summary>
        internal void Clear()
        {
            lock (_syncRoot)
            {
                _aldetixCredentialRequestCollection.Clear();
                _newRequests.Clear();
                _processedRequests.Clear();
            }
        }

        /// <summary>
        /// Returns false when the alias is already tracked with any status other than SendError. A
        /// SendError entry is set back to New in place. Its alias was never removed from
        /// _newRequests, so the next ProcessRequests sends it again, still with the password of the
        /// first request.
        /// </summary>
        private bool AddRequest(AldetixCredentialImpl cred, SecureString password)
        {
            lock (_syncRoot)
            {
                AldetixCredentialRequest request = null;
                if (_aldetixCredentialRequestCollection.ContainsKey(cred.Alias))
                {
                    request = _aldetixCredentialRequestCollection[cred.Alias];
                    if (request.Status == AldetixCredentialRequest.eStatus.SendError)
                    {
                        request.Status = AldetixCredentialRequest.eStatus.New;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    request = new AldetixCredentialRequest(cred, password);
                    _aldetixCredentialRequestCollection.Add(request.Alias, request);
                    _newRequests.Add(request.Alias);
                }
            }

            return true;
        }

        /// <summary>
        /// Moves the alias from the new list to the processed list.
        /// </summary>
        private void SetRequestProcessed(AldetixCredentialRequest request)
        {
            lock (_syncRoot)
            {
                _processedRequests.Add(request.Alias);
                _newRequests.Remove(request.Alias);
                request.Status = AldetixCredentialRequest.eStatus.Processed;
            }
        }

        /// <summary>
        /// After this the alias is in neither list, so it is not retried. AddRequest also refuses
        /// it, since only SendError is reset.
        /// </summary>
        private void SetRequestReceiveError(AldetixCredentialRequest request)
        {
            lock (_syncRoot)
            {
                _newRequests.Remove(request.Alias);
                request.Status = AldetixCredentialRequest.eStatus.ReceiveError;
            }
        }

        /// <summary>
        /// PendingSave is the last status this class sets; the alias leaves the processed list.
        /// </summary>
        private void SetRequestSaveable(AldetixCredentialRequest request)
        {
            lock (_syncRoot)
            {
                _processedRequests.Remove(request.Alias);
                request.Status = AldetixCredentialRequest.eStatus.PendingSave;
            }
        }

        #endregion

        #region Renewal

        /// <summary>
        /// The status becomes Sent only after Send returns. Any failure, including one while
        /// parsing an immediate response, sets SendError so AddRequest can re-arm the request. The
        /// RenewalException then ends the rest of the current ProcessRequests pass.
        /// </summary>
        private void SendRequest(AldetixCredentialRequest request)
        {
            string sendData = null;
            string responseData = null;
            try
            {
                sendData = request.GenerateSendData();
                _log.Info(CultureInfo.CurrentCulture, m => m("Sending request for " + request.Alias));
                _log.Debug(CultureInfo.CurrentCulture, m => m(sendData ?? ""));
                responseData = Send(request.Alias, sendData);
                request.Status = AldetixCredentialRequest.eStatus.Sent;

                if (responseData != null)
                {
                    ReceiveResponse(request, responseData);
                }
            }
            catch (Exception e)
            {
                request.Status = AldetixCredentialRequest.eStatus.SendError;
                throw new RenewalException("Exception while processing " + request.Alias + ". Data=(" + (responseData ?? "") + ").", e);
            }
        }

        /// <summary>
        /// Receive either passes data through or fetches pending data itself; a null or empty
        /// result means there is nothing to handle.
        /// </summary>
        private void ReceiveResponse(AldetixCredentialRequest origRequest, string responseData)
        {
            string data = Receive(responseData);
            if (string.IsNullOrEmpty(data)) return;

            // Worked example: 1000 characters of data give len 400, so 400 characters are logged.
            // 10 characters give len 9, so all but the last character is logged.
            var len = Math.Min(400, (data.Length - 1));
            _log.Info(CultureInfo.CurrentCulture, m => m("Receiving response data (truncated at 400)" + (data.Remove(len) ?? "")));
            _log.Debug(CultureInfo.CurrentCulture, m => m(data ?? ""));

            AldetixCredentialRequest request = origRequest;
            var rd = new CredentialRequestResponseData(data);

            // A polled response carries no request object, so the request is found by the
            // response's Alias, or by its ID when Alias is empty.
            if (request == null)
            {
                lock (_syncRoot)
                {
                    if (string.IsNullOrEmpty(rd.Alias))
                        request = _aldetixCredentialRequestCollection[rd.ID];
                    else
                        request = _aldetixCredentialRequestCollection[rd.Alias];
                }
            }
            // ProcessRequests treats Received as finished; an invalid response overwrites it with
            // ReceiveError below.
            request.Status = AldetixCredentialRequest.eStatus.Received;

            if (rd.IsValid)
            {
                request.ProcessReceiveData(rd);

            }
            else
            {
                request.Status = AldetixCredentialRequest.eStatus.ReceiveError;
                _log.Warn(CultureInfo.CurrentCulture, m => m("Renewal request for credential {0}. ErrorId={1}; ErrorMessage={2}", request.Alias, rd.ErrorId, rd.ErrorMessage));
            }

        }

        /// <summary>
        /// Polls with no data so a subclass Receive can fetch one pending response. Thread abort,
        /// thread interrupt and RenewalException pass through unchanged so the callers' handlers
        /// see them.
        /// </summary>
        private void ReceiveResponse()
        {
            try
            {
                ReceiveResponse(null, null);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (ThreadInterruptedException)
            {
                throw;
            }
            catch (RenewalException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new RenewalException("Renewal threw an exception while processing responses for " + _store.Id + ".", e);
            }
        }

        /// <summary>
        /// Copies the alias list under the lock and then works outside it, so slow Send calls don't
        /// block AddRequest or GetStatusInfo. Requests that are Sent or SendError stay in
        /// _newRequests and are looked at again on later passes.
        /// </summary>
        private void ProcessRequests()
        {
            try
            {
                List<string> requests = null;
                lock (_syncRoot)
                {
                    requests = new List<string>(_newRequests);
                }

                foreach (string alias in requests)
                {
                    AldetixCredentialRequest request;
                    lock (_syncRoot)
                    {
                        request = _aldetixCredentialRequestCollection[alias];
                    }
                    switch (request.Status)
                    {
                        case AldetixCredentialRequest.eStatus.New: SendRequest(request); break;
                        case AldetixCredentialRequest.eStatus.Received:
                        case AldetixCredentialRequest.eStatus.Processed: SetRequestProcessed(request); break;
                        case AldetixCredentialRequest.eStatus.ReceiveError: SetRequestReceiveError(request); break;
                    }
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (ThreadInterruptedException)
            {
                throw;
            }
            catch (RenewalException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new RenewalException("Renewal threw an exception while processing request for " + _store.Id + ".", e);
            }
        }

        /// <summary>
        /// When nothing is processed it returns before SaveLastLoaded, so the store is written only
        /// when at least one alias was waiting.
        /// </summary>
        private void SaveRequests()
        {
            try
            {
                List<string> requests = null;
                lock (_syncRoot)
                {
                    requests = new List<string>(_processedRequests);
                }
                if (requests.Count == 0)
                {
                    return;
                }

                foreach (string alias in requests)
                {
                    AldetixCredentialRequest request;
                    lock (_syncRoot)
                    {
                        request = _aldetixCredentialRequestCollection[alias];
                    }
                    switch (request.Status)
                    {
                        case AldetixCredentialRequest.eStatus.Processed: SetRequestSaveable(request); break;
                    }
                }

                // Only the threaded paths write the store here; the inline sequence in NewRequest
                // only changes statuses.
                if (_threaded)
                    _store.SaveLastLoaded();
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (ThreadInterruptedException)
            {
                throw;
            }
            catch (RenewalException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new RenewalException("Renewal threw an exception while saving renewed credentials for " + _store.Id + ".", e);
            }
        }


        #endregion

        /// <summary>
        /// Background passes do nothing while the key store is invalid; the inline path in
        /// NewRequest does not check this.
        /// </summary>
        private bool CanProcess()
        {
            return _store.IsKeyStoreValid;
        }

        /// <summary>
        /// Returns one "alias (Status)" string per tracked request, in the dictionary's key order.
        /// </summary>
        internal string[] GetStatusInfo()
        {
            string[] keys;
            lock (_syncRoot)
            {
                keys = new string[_aldetixCredentialRequestCollection.Count];
                _aldetixCredentialRequestCollection.Keys.CopyTo(keys, 0);

                var output = new string[keys.Length];
                int i = 0;
                // The collection is read under the same lock as the keys, so Clear or a new request
                // can't change it in between.
                foreach (var alias in keys)
                {
                    var request = _aldetixCredentialRequestCollection[alias];
                    output[i++] = request.Alias + " (" + request.Status.ToString() + ")";
                }
                return output;
            }
        }

        /// <summary>
        /// Returns the response text when the transport answers straight away, or null when the
        /// answer is collected later through Receive.
        /// </summary>
        protected abstract string Send(string aliasID, string data);
        /// <summary>
        /// With the null passed by polling, this default returns null, so ReceiveResponse stops
        /// early.
        /// </summary>
        protected virtual string Receive(string data) { return data; }

        public override string ToString()
        {
            return "Name=" + Store.Id + Seperator +
                "Timeout=" + Store.Config.Current.AldetixRequester.timeoutSeconds + Seperator +
                "SendEndPoint=" + Store.Config.Current.AldetixRequester.sendEndpoint + Seperator;
        }
    }
}
