using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to the app server at net.tcp://host:port/.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), "net.tcp://" + host + ":" + port + "/");
            KnownTypesSerializerBehavior.Apply(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }

    /// <summary>
    /// Hands each operation's own known types to its serializer, which Mono's formatter leaves out,
    /// so that an object argument or result holding an object[] can be sent. Used by both sides.
    /// </summary>
    public class KnownTypesSerializerBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        public KnownTypesSerializerBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, operation.KnownTypes);
        }

        /// <summary>Puts this behaviour in place of the default one on every operation of the contract.</summary>
        public static void Apply(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesSerializerBehavior(operation));
            }
        }
    }
}
