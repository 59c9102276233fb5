// Replacement for the KactusDiscovery assembly, which can't be had: ServiceWrapper<T> opens a real
// WCF client channel of contract T to the application server at valueA (host) : valueB (port),
// over net.tcp, since the contract requires sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB) {
            ChannelFactory<T> factory = new ChannelFactory<T>(ServiceWrapper.Binding(), new EndpointAddress(ServiceWrapper.Address(valueA, valueB)));
            ServiceWrapper.PassKnownTypes(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }

    /// <summary>
    /// What the client channel and the host of the contract share.
    /// </summary>
    public static class ServiceWrapper
    {
        // No Windows stream security on Mono.
        public static NetTcpBinding Binding() {
            return new NetTcpBinding(SecurityMode.None);
        }

        public static Uri Address(string host, string port) {
            return new Uri("net.tcp://" + host + ":" + port + "/");
        }

        /// <summary>
        /// Mono's WCF does not hand an operation's known types ([ServiceKnownType]) to the
        /// serializer of a synchronous operation, so an object[] in an object slot fails. The host
        /// of the contract applies this to its endpoint too.
        /// </summary>
        public static void PassKnownTypes(ServiceEndpoint endpoint) {
            foreach (OperationDescription operation in endpoint.Contract.Operations) {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesSerializerBehavior(operation));
            }
        }

        class KnownTypesSerializerBehavior : DataContractSerializerOperationBehavior {
            readonly OperationDescription operation;

            public KnownTypesSerializerBehavior(OperationDescription operation) : base(operation) {
                this.operation = operation;
            }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes) {
                return new DataContractSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes));
            }
        }
    }
}
