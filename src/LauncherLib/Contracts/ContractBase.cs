using System;
using System.Runtime.Remoting;

namespace Sap.Plc.LauncherLib.Contracts
{
    /// <summary>
    ///     A class to derive from for classes created in another AppDomain.
    /// </summary>
    public abstract class ContractBase : MarshalByRefObject, IDisposable
    {
        private readonly object lockObject = new object();
        private bool disconnected;

        /// <summary>
        ///     Override of the <see cref="InitializeLifetimeService" /> method.
        ///     Overwritten to get an infinite lifetime, thus the remote object will not loose its proxy until it is disconnected
        /// </summary>
        /// <returns></returns>
        public sealed override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        ///     Disconnects the object's internal reference
        /// </summary>
        internal void Disconnect()
        {
            // The lock plus flag make repeated Disconnect or Dispose calls no-ops.
            // RemotingServices.Disconnect runs at most once per object, even across threads.
            lock (lockObject)
            {
                if (disconnected)
                {
                    return;
                }
                disconnected = true;
                RemotingServices.Disconnect(this);
            }
        }

        /// <summary>
        /// Dispose only disconnects the remoting proxy. ComponentLoader also calls Disconnect
        /// directly before unloading its domain.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }
    }
}
