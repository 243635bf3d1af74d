using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Description;
using System.Xml.Schema;

namespace ws_comercial2
{
    // Host factory of Service1.svc. Under Mono, the metadata that WCF exports for a DataSet
    // parameter has no namespace, and the WSDL page then fails; the host gives it the namespace
    // that the schema itself names for DataSet before the WSDL is first served.
    public class FabricaServicio : ServiceHostFactory
    {
        const string EspacioDataSet = "http://schemas.datacontract.org/2004/07/System.Data";

        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            ServiceHost host = new ServiceHost(GetType().Assembly.GetType(constructorString, true), baseAddresses);
            host.Opened += (origen, e) =>
            {
                ServiceMetadataExtension metadatos = host.Extensions.Find<ServiceMetadataExtension>();
                if (metadatos == null)
                    return;
                foreach (MetadataSection seccion in metadatos.Metadata.MetadataSections)
                {
                    XmlSchema esquema = seccion.Metadata as XmlSchema;
                    if (esquema != null && esquema.TargetNamespace == null)
                        esquema.TargetNamespace = EspacioDataSet;
                    System.Web.Services.Description.ServiceDescription wsdl = seccion.Metadata as System.Web.Services.Description.ServiceDescription;
                    if (wsdl != null)
                        foreach (XmlSchema tipos in wsdl.Types.Schemas)
                            foreach (XmlSchemaObject incluido in tipos.Includes)
                                if (incluido is XmlSchemaImport importado && importado.Namespace == null)
                                    importado.Namespace = EspacioDataSet;
                }
            };
            return host;
        }
    }
}
