using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Abre un canal net.tcp de T hacia el servidor de aplicaciones (servidor, puerto)
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            // The path /KAcPamafWCF and transport security must match the endpoint the server host
            // opens.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/KAcPamafWCF"));
            // No connection is made here; WCF opens the channel on the first call.
            Channel = factory.CreateChannel();
        }
    }
}
