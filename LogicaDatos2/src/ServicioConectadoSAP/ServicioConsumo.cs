// Rest of the ServicioConectadoSAP service reference (SAP integration service "ServicioConsumo"):
// the data contracts of operations I42 (stock), I21 (credit) and I110 (open items), the
// ServicioConsumoSoap contract and its WCF client. Written in the svcutil style of
// ServicioConectadoSAP.cs, with auto-properties; only the members the library uses.
namespace LogicaDatos2.ServicioConectadoSAP {
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ArrayOfString", Namespace="http://www.cliente.example/", ItemName="string")]
    public class ArrayOfString : List<string> {
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="I42Datos", Namespace="http://www.cliente.example/")]
    public class I42Datos : IExtensibleDataObject {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember(EmitDefaultValue=false, Order=0)] public ArrayOfString Tiendas { get; set; }
        [DataMember(EmitDefaultValue=false, Order=1)] public ArrayOfString Articulos { get; set; }
        [DataMember(EmitDefaultValue=false, Order=2)] public string Almacen { get; set; }
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="I42Respuesta", Namespace="http://www.cliente.example/")]
    public class I42Respuesta : IExtensibleDataObject {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember(EmitDefaultValue=false, Order=0)] public List<InventarioAlmacen> InventarioAlmacenResultado { get; set; }
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="InventarioAlmacen", Namespace="http://www.cliente.example/")]
    public class InventarioAlmacen : IExtensibleDataObject {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember(EmitDefaultValue=false, Order=0)] public string ItemId { get; set; }
        [DataMember(EmitDefaultValue=false, Order=1)] public string Almacen { get; set; }
        [DataMember(IsRequired=true, Order=2)] public decimal StockActual { get; set; }
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="I21Datos", Namespace="http://www.cliente.example/")]
    public class I21Datos : IExtensibleDataObject {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember(EmitDefaultValue=false, Order=0)] public string Fecha { get; set; }
        [DataMember(EmitDefaultValue=false, Order=1)] public string Moneda { get; set; }
        [DataMember(IsRequired=true, Order=2)] public decimal Monto { get; set; }
        [DataMember(EmitDefaultValue=false, Order=3)] public string MostrarDialogo { get; set; }
        [DataMember(EmitDefaultValue=false, Order=4)] public string Segmento { get; set; }
        [DataMember(EmitDefaultValue=false, Order=5)] public string InterlocutorComercial { get; set; }
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="I21Respuesta", Namespace="http://www.cliente.example/")]
    public class I21Respuesta : IExtensibleDataObject {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember(EmitDefaultValue=false, Order=0)] public I21Resultado Datos { get; set; }
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="I21Resultado", Namespace="http://www.cliente.example/")]
    public class I21Resultado : IExtensibleDataObject {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember(IsRequired=true, Order=0)] public decimal SaldoCupo { get; set; }
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="I110Datos", Namespace="http://www.cliente.example/")]
    public class I110Datos : IExtensibleDataObject {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember(EmitDefaultValue=false, Order=0)] public List<PartAbiertasClientes> PartAbiertasClientes { get; set; }
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PartAbiertasClientes", Namespace="http://www.cliente.example/")]
    public class PartAbiertasClientes : IExtensibleDataObject {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember(EmitDefaultValue=false, Order=0)] public string Sociedad { get; set; }
        [DataMember(EmitDefaultValue=false, Order=1)] public string Cliente { get; set; }
        [DataMember(EmitDefaultValue=false, Order=2)] public string FechaClave { get; set; }
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="I110Respuesta", Namespace="http://www.cliente.example/")]
    public class I110Respuesta : IExtensibleDataObject {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember(EmitDefaultValue=false, Order=0)] public List<PartAbiertasClientesResultado> PartAbiertasClientesResult { get; set; }
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PartAbiertasClientesResultado", Namespace="http://www.cliente.example/")]
    public class PartAbiertasClientesResultado : IExtensibleDataObject {
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember(EmitDefaultValue=false, Order=0)] public string NDocumento { get; set; }
        [DataMember(EmitDefaultValue=false, Order=1)] public string NumeroDocumento { get; set; }
        [DataMember(EmitDefaultValue=false, Order=2)] public string ClaseDocumento { get; set; }
        [DataMember(EmitDefaultValue=false, Order=3)] public string ClavedeContabilizacion { get; set; }
        [DataMember(EmitDefaultValue=false, Order=4)] public string ClavedeRef3 { get; set; }
        [DataMember(EmitDefaultValue=false, Order=5)] public string Asignacion { get; set; }
        [DataMember(EmitDefaultValue=false, Order=6)] public string ReferenciaFactura { get; set; }
        [DataMember(EmitDefaultValue=false, Order=7)] public string DocumentoCompensacion { get; set; }
        [DataMember(IsRequired=true, Order=8)] public System.DateTime FechaDocumento { get; set; }
        [DataMember(IsRequired=true, Order=9)] public System.DateTime FechadeVencimiento { get; set; }
        [DataMember(IsRequired=true, Order=10)] public decimal ImporteML { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.cliente.example/", ConfigurationName="ServicioConectadoSAP.ServicioConsumoSoap")]
    public interface ServicioConsumoSoap {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.cliente.example/StockInventarioOnLine", ReplyAction="*")]
        I42Respuesta StockInventarioOnLine(I42Datos datos);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.cliente.example/CupoCliente", ReplyAction="*")]
        I21Respuesta CupoCliente(I21Datos datos);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.cliente.example/GetConsfactnotcrednotdeb", ReplyAction="*")]
        I110Respuesta GetConsfactnotcrednotdeb(I110Datos datos);
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ServicioConsumoSoapClient : System.ServiceModel.ClientBase<ServicioConsumoSoap>, ServicioConsumoSoap {
        public ServicioConsumoSoapClient() {
        }

        public ServicioConsumoSoapClient(string endpointConfigurationName) : base(endpointConfigurationName) {
        }

        public I42Respuesta StockInventarioOnLine(I42Datos datos) {
            return base.Channel.StockInventarioOnLine(datos);
        }

        public I21Respuesta CupoCliente(I21Datos datos) {
            return base.Channel.CupoCliente(datos);
        }

        public I110Respuesta GetConsfactnotcrednotdeb(I110Datos datos) {
            return base.Channel.GetConsfactnotcrednotdeb(datos);
        }
    }
}
