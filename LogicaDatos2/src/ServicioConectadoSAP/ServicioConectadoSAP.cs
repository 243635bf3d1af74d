namespace LogicaDatos2.ServicioConectadoSAP {
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Planificacion", Namespace="http://www.cliente.example/")]
    public class Planificacion : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string versionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string dePeriodoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string aPeriodoField;
        
        private int ejercicioField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string numeroOrdenField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string claseDeCostosField;
        
        private decimal valorPer_1Field;
        
        private decimal valorPer_2Field;
        
        private decimal valorPer_3Field;
        
        private decimal valorPer_4Field;
        
        private decimal valorPer_5Field;
        
        private decimal valorPer_6Field;
        
        private decimal valorPer_7Field;
        
        private decimal valorPer_8Field;
        
        private decimal valorPer_9Field;
        
        private decimal valorPer_10Field;
        
        private decimal valorPer_11Field;
        
        private decimal valorPer_12Field;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                if ((object.ReferenceEquals(this.versionField, value) != true)) {
                    this.versionField = value;
                    this.RaisePropertyChanged("Version");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string DePeriodo {
            get {
                return this.dePeriodoField;
            }
            set {
                if ((object.ReferenceEquals(this.dePeriodoField, value) != true)) {
                    this.dePeriodoField = value;
                    this.RaisePropertyChanged("DePeriodo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string APeriodo {
            get {
                return this.aPeriodoField;
            }
            set {
                if ((object.ReferenceEquals(this.aPeriodoField, value) != true)) {
                    this.aPeriodoField = value;
                    this.RaisePropertyChanged("APeriodo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=3)]
        public int Ejercicio {
            get {
                return this.ejercicioField;
            }
            set {
                if ((this.ejercicioField.Equals(value) != true)) {
                    this.ejercicioField = value;
                    this.RaisePropertyChanged("Ejercicio");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string NumeroOrden {
            get {
                return this.numeroOrdenField;
            }
            set {
                if ((object.ReferenceEquals(this.numeroOrdenField, value) != true)) {
                    this.numeroOrdenField = value;
                    this.RaisePropertyChanged("NumeroOrden");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string ClaseDeCostos {
            get {
                return this.claseDeCostosField;
            }
            set {
                if ((object.ReferenceEquals(this.claseDeCostosField, value) != true)) {
                    this.claseDeCostosField = value;
                    this.RaisePropertyChanged("ClaseDeCostos");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=6)]
        public decimal ValorPer_1 {
            get {
                return this.valorPer_1Field;
            }
            set {
                if ((this.valorPer_1Field.Equals(value) != true)) {
                    this.valorPer_1Field = value;
                    this.RaisePropertyChanged("ValorPer_1");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=7)]
        public decimal ValorPer_2 {
            get {
                return this.valorPer_2Field;
            }
            set {
                if ((this.valorPer_2Field.Equals(value) != true)) {
                    this.valorPer_2Field = value;
                    this.RaisePropertyChanged("ValorPer_2");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=8)]
        public decimal ValorPer_3 {
            get {
                return this.valorPer_3Field;
            }
            set {
                if ((this.valorPer_3Field.Equals(value) != true)) {
                    this.valorPer_3Field = value;
                    this.RaisePropertyChanged("ValorPer_3");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=9)]
        public decimal ValorPer_4 {
            get {
                return this.valorPer_4Field;
            }
            set {
                if ((this.valorPer_4Field.Equals(value) != true)) {
                    this.valorPer_4Field = value;
                    this.RaisePropertyChanged("ValorPer_4");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=10)]
        public decimal ValorPer_5 {
            get {
                return this.valorPer_5Field;
            }
            set {
                if ((this.valorPer_5Field.Equals(value) != true)) {
                    this.valorPer_5Field = value;
                    this.RaisePropertyChanged("ValorPer_5");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=11)]
        public decimal ValorPer_6 {
            get {
                return this.valorPer_6Field;
            }
            set {
                if ((this.valorPer_6Field.Equals(value) != true)) {
                    this.valorPer_6Field = value;
                    this.RaisePropertyChanged("ValorPer_6");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=12)]
        public decimal ValorPer_7 {
            get {
                return this.valorPer_7Field;
            }
            set {
                if ((this.valorPer_7Field.Equals(value) != true)) {
                    this.valorPer_7Field = value;
                    this.RaisePropertyChanged("ValorPer_7");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=13)]
        public decimal ValorPer_8 {
            get {
                return this.valorPer_8Field;
            }
            set {
                if ((this.valorPer_8Field.Equals(value) != true)) {
                    this.valorPer_8Field = value;
                    this.RaisePropertyChanged("ValorPer_8");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=14)]
        public decimal ValorPer_9 {
            get {
                return this.valorPer_9Field;
            }
            set {
                if ((this.valorPer_9Field.Equals(value) != true)) {
                    this.valorPer_9Field = value;
                    this.RaisePropertyChanged("ValorPer_9");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=15)]
        public decimal ValorPer_10 {
            get {
                return this.valorPer_10Field;
            }
            set {
                if ((this.valorPer_10Field.Equals(value) != true)) {
                    this.valorPer_10Field = value;
                    this.RaisePropertyChanged("ValorPer_10");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=16)]
        public decimal ValorPer_11 {
            get {
                return this.valorPer_11Field;
            }
            set {
                if ((this.valorPer_11Field.Equals(value) != true)) {
                    this.valorPer_11Field = value;
                    this.RaisePropertyChanged("ValorPer_11");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=17)]
        public decimal ValorPer_12 {
            get {
                return this.valorPer_12Field;
            }
            set {
                if ((this.valorPer_12Field.Equals(value) != true)) {
                    this.valorPer_12Field = value;
                    this.RaisePropertyChanged("ValorPer_12");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="I68Respuesta", Namespace="http://www.cliente.example/")]
    public class I68Respuesta : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private bool resultadoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ArrayOfString mensajesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string xmlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string xmlEnvioField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool Resultado {
            get {
                return this.resultadoField;
            }
            set {
                if ((this.resultadoField.Equals(value) != true)) {
                    this.resultadoField = value;
                    this.RaisePropertyChanged("Resultado");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public ArrayOfString Mensajes {
            get {
                return this.mensajesField;
            }
            set {
                if ((object.ReferenceEquals(this.mensajesField, value) != true)) {
                    this.mensajesField = value;
                    this.RaisePropertyChanged("Mensajes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string Xml {
            get {
                return this.xmlField;
            }
            set {
                if ((object.ReferenceEquals(this.xmlField, value) != true)) {
                    this.xmlField = value;
                    this.RaisePropertyChanged("Xml");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string XmlEnvio {
            get {
                return this.xmlEnvioField;
            }
            set {
                if ((object.ReferenceEquals(this.xmlEnvioField, value) != true)) {
                    this.xmlEnvioField = value;
                    this.RaisePropertyChanged("XmlEnvio");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="I111Datos", Namespace="http://www.cliente.example/")]
    public class I111Datos : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string itemField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string centroField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string almacenField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string textoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string materialField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string movimientoField;
        
        private long cantidadField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string unidadMedidaField;

        private decimal importeField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string txReferenciaField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string loteField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string proveedorField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string fechaDocumentoField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string fechaContabilizacionField;

        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Item {
            get {
                return this.itemField;
            }
            set {
                if ((object.ReferenceEquals(this.itemField, value) != true)) {
                    this.itemField = value;
                    this.RaisePropertyChanged("Item");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Centro {
            get {
                return this.centroField;
            }
            set {
                if ((object.ReferenceEquals(this.centroField, value) != true)) {
                    this.centroField = value;
                    this.RaisePropertyChanged("Centro");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string Almacen {
            get {
                return this.almacenField;
            }
            set {
                if ((object.ReferenceEquals(this.almacenField, value) != true)) {
                    this.almacenField = value;
                    this.RaisePropertyChanged("Almacen");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string Texto {
            get {
                return this.textoField;
            }
            set {
                if ((object.ReferenceEquals(this.textoField, value) != true)) {
                    this.textoField = value;
                    this.RaisePropertyChanged("Texto");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string Material {
            get {
                return this.materialField;
            }
            set {
                if ((object.ReferenceEquals(this.materialField, value) != true)) {
                    this.materialField = value;
                    this.RaisePropertyChanged("Material");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string Movimiento {
            get {
                return this.movimientoField;
            }
            set {
                if ((object.ReferenceEquals(this.movimientoField, value) != true)) {
                    this.movimientoField = value;
                    this.RaisePropertyChanged("Movimiento");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=6)]
        public long Cantidad {
            get {
                return this.cantidadField;
            }
            set {
                if ((this.cantidadField.Equals(value) != true)) {
                    this.cantidadField = value;
                    this.RaisePropertyChanged("Cantidad");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string UnidadMedida {
            get {
                return this.unidadMedidaField;
            }
            set {
                if ((object.ReferenceEquals(this.unidadMedidaField, value) != true)) {
                    this.unidadMedidaField = value;
                    this.RaisePropertyChanged("UnidadMedida");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=8)]
        public decimal Importe {
            get {
                return this.importeField;
            }
            set {
                if ((this.importeField.Equals(value) != true)) {
                    this.importeField = value;
                    this.RaisePropertyChanged("Importe");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string txReferencia {
            get {
                return this.txReferenciaField;
            }
            set {
                if ((object.ReferenceEquals(this.txReferenciaField, value) != true)) {
                    this.txReferenciaField = value;
                    this.RaisePropertyChanged("txReferencia");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string Lote {
            get {
                return this.loteField;
            }
            set {
                if ((object.ReferenceEquals(this.loteField, value) != true)) {
                    this.loteField = value;
                    this.RaisePropertyChanged("Lote");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string Proveedor {
            get {
                return this.proveedorField;
            }
            set {
                if ((object.ReferenceEquals(this.proveedorField, value) != true)) {
                    this.proveedorField = value;
                    this.RaisePropertyChanged("Proveedor");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string FechaDocumento {
            get {
                return this.fechaDocumentoField;
            }
            set {
                if ((object.ReferenceEquals(this.fechaDocumentoField, value) != true)) {
                    this.fechaDocumentoField = value;
                    this.RaisePropertyChanged("FechaDocumento");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public string FechaContabilizacion {
            get {
                return this.fechaContabilizacionField;
            }
            set {
                if ((object.ReferenceEquals(this.fechaContabilizacionField, value) != true)) {
                    this.fechaContabilizacionField = value;
                    this.RaisePropertyChanged("FechaContabilizacion");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="I111Respuesta", Namespace="http://www.cliente.example/")]
    public class I111Respuesta : System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string nro_DocumentoField;
        
        private bool resultadoField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ArrayOfString mensajesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string xmlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string xml_EnvioField;

        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string Nro_Documento {
            get {
                return this.nro_DocumentoField;
            }
            set {
                if ((object.ReferenceEquals(this.nro_DocumentoField, value) != true)) {
                    this.nro_DocumentoField = value;
                    this.RaisePropertyChanged("Nro_Documento");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool Resultado {
            get {
                return this.resultadoField;
            }
            set {
                if ((this.resultadoField.Equals(value) != true)) {
                    this.resultadoField = value;
                    this.RaisePropertyChanged("Resultado");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public ArrayOfString Mensajes {
            get {
                return this.mensajesField;
            }
            set {
                if ((object.ReferenceEquals(this.mensajesField, value) != true)) {
                    this.mensajesField = value;
                    this.RaisePropertyChanged("Mensajes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string Xml {
            get {
                return this.xmlField;
            }
            set {
                if ((object.ReferenceEquals(this.xmlField, value) != true)) {
                    this.xmlField = value;
                    this.RaisePropertyChanged("Xml");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string Xml_Envio {
            get {
                return this.xml_EnvioField;
            }
            set {
                if ((object.ReferenceEquals(this.xml_EnvioField, value) != true)) {
                    this.xml_EnvioField = value;
                    this.RaisePropertyChanged("Xml_Envio");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
