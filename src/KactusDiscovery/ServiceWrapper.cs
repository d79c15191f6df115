using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String valueA, String valueB)
        {
            String nombre = typeof(T).Name.Substring(1);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + nombre);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), direccion).CreateChannel();
        }
    }
}
