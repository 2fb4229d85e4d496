using System.Collections.Concurrent;
using System.Text;
using System.Timers;
using Serilog;

namespace SAML
{

    /// <summary>
    /// Per-IdP record of when each principal logged out, checked when an authentication request
    /// arrives.
    /// </summary>
    class SessionManager : IDisposable
    {

        private int logoutTimeout = 48; //hrs to clean up logout store
        private ConcurrentDictionary<string, DateTime>[] logoutStore;

        private readonly System.Timers.Timer cleanupTimer;

        public SessionManager(SamlConfig conf)
        {
            /* The number of ConcurrentDictionary<string,DateTime> s in the logouStore 
             * should be the same as the number of IdPs defined in config. */
            logoutStore = Enumerable.Range(0, conf.IdpProfiles.Count).Select(_ => new ConcurrentDictionary<string, DateTime>()).ToArray();

            // Runs every 48 hours and removes entries older than 48 hours, so an entry can last
            // nearly 96 hours before it is removed.
            cleanupTimer = new System.Timers.Timer(TimeSpan.FromHours(logoutTimeout))
            {
                AutoReset = true,
                Enabled = true,
            };
            cleanupTimer.Elapsed += PeriodicCleanup;
        }

        private void PeriodicCleanup(Object? _sender, ElapsedEventArgs e)
        {
            foreach (ConcurrentDictionary<string, DateTime> store in logoutStore)
            {
                // ConcurrentDictionary allows removal while it is being enumerated.
                foreach (var kv in store)
                {
                    if (kv.Value.AddHours(this.logoutTimeout) < DateTime.UtcNow)
                    {
                        // The key/value overload removes the entry only if its time is unchanged,
                        // so a logout recorded in the meantime stays.
                        store.TryRemove(kv);
                    }
                }
            }

            Log.Information("Periodic cleanup for logout store completed.");
        }

        /// <summary>
        /// Marks the user as logged out of the given service, to be checked when authentication request is received.
        /// </summary>
        /// <param name="principalId">The ID of the user who wants to log out.</param>
        public void Logout(string principalId)
        {
            for (int i = 0; i < logoutStore.Length; i++)
            {
                Logout(principalId, i);
            }
        }

        public void Logout(string principalId, int idpIndex)
        {
            // A repeated logout overwrites the time, which restarts its expiry.
            logoutStore[idpIndex][principalId] = DateTime.UtcNow;
            Log.Debug(PrintLogoutStore(this));
        }

        public void ResetLogoutState(string principalId, int idpIndex)
        {
            logoutStore[idpIndex].TryRemove(principalId, out _);
            Log.Debug(PrintLogoutStore(this));
        }

        public bool HasLoggedOut(string principalId, int idpIndex)
        {
            // Any entry counts, whatever its age, until ResetLogoutState or the cleanup removes
            // it.
            return logoutStore[idpIndex].ContainsKey(principalId);
        }

        private string PrintLogoutStore(SessionManager store)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < store.logoutStore.Length; i++)
            {
                sb.Append($"Idp {i}:\n");
                foreach (var kvp in store.logoutStore[i])
                {
                    sb.Append($"\t -> {kvp.Key} {kvp.Value}\n");
                }
            }

            return sb.ToString();
        }

        public void Dispose()
        {
            cleanupTimer.Dispose();
        }
    }
}
