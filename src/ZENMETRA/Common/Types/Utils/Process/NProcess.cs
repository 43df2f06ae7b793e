using ZENMETRA.Common.Types.Patterns;
using ZENMETRA.Common.Types.Trace;
using ZENMETRA.Common.Utils.Extensions;
using System;

namespace ZENMETRA.Common.Types.Utils.Process
{
    internal class NProcess : NSingleton<NProcess>
    {

        /// <summary>
        /// This is read only when Provider is first resolved, so set it before then. The type needs
        /// a public parameterless constructor and must implement INProcessProvider, or activation
        /// or the cast throws.
        /// </summary>
        public static Type ProviderType { get; set; }

        public INProcessProvider Provider
        {
            get
            {
                // The unlocked check skips the lock once a provider is cached. It is repeated
                // under the lock so that racing threads create only one provider.
                if (_provider.Assigned())
                    return _provider;

                lock (_lock)
                {
                    if (_provider.Assigned())
                        return _provider;

                    if (ProviderType.NotAssigned())
                        _provider = new DefaultProcessProvider();
                    else
                        _provider = (INProcessProvider)Activator.CreateInstance(ProviderType);

                    return _provider;
                }

            }
        }

        private INProcessProvider _provider;
        private object _lock = new object();
    }

    /// <summary>
    /// This is used for [ThreadStatic] on thread basis, if the ZENMETRA is hosted inside a Http/WCF/TCP service 
    /// these programs will overwrite the thread static value while they are serving client requests.
    /// So each web/tcp service sub process will give it's instance ID to the PROCESS.ID on every request.
    /// </summary>
    internal class DefaultProcessProvider : INProcessProvider
    {
        /// <summary>
        /// ThreadStatic gives each thread its own value, which is null on a new thread. A pooled
        /// thread keeps the last id until it is cleared.
        /// </summary>
        [ThreadStatic]
        private static string _processId;

        public void SetProcessId(string applicationId)
        {
            _processId = applicationId;
        }

        public string GetProcessId()
        {
            return _processId;
        }

        /// <summary>
        /// Clear the id before a thread goes back to the pool, so its next work item does not
        /// inherit it.
        /// </summary>
        public void ClearProcessId()
        {
            _processId = null;
        }

    }
}
