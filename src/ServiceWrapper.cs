using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the client channel for contract T at net.tcp://{valueA}/{valueB}: valueA is the
    /// server's host:port, valueB the service's name. NetTcp carries the session the contract needs.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }
    }
}
