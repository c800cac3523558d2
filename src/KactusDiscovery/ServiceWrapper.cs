using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the way to the application server at the given host and port. The contract requires
    /// a session, which net.tcp gives; the address ends in the contract's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            Channel = factory.CreateChannel();
            // The factory lives as long as its channel: closing or aborting the channel releases it.
            ((IClientChannel)Channel).Closed += delegate { factory.Abort(); };
        }
    }
}
