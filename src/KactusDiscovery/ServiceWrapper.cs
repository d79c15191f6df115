/*
 * Opens a net.tcp WCF channel with transport security for contract T on the given server and port.
 */
using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(String servidor, String puerto)
        {
            // IKNmEscarWCF gives the path KNmEscarWCF, where Servicio.Abrir listens.
            String nombre = typeof(T).Name.Substring(1);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + nombre);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), direccion).CreateChannel();
        }
    }
}
