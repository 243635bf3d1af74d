namespace ws_comercial.ServicioConectadoSAP {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="I11Datos", Namespace="http://www.torrarex.com/")]
    public partial class I11Datos : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private I11Cabecera DatosCabeceraField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Collections.Generic.List<I11Posiciones> DatosPosisionesField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public I11Cabecera DatosCabecera {
            get {
                return this.DatosCabeceraField;
            }
            set {
                if ((object.ReferenceEquals(this.DatosCabeceraField, value) != true)) {
                    this.DatosCabeceraField = value;
                    this.RaisePropertyChanged("DatosCabecera");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public System.Collections.Generic.List<I11Posiciones> DatosPosisiones {
            get {
                return this.DatosPosisionesField;
            }
            set {
                if ((object.ReferenceEquals(this.DatosPosisionesField, value) != true)) {
                    this.DatosPosisionesField = value;
                    this.RaisePropertyChanged("DatosPosisiones");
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="I11Cabecera", Namespace="http://www.torrarex.com/")]
    public partial class I11Cabecera : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ClaseDeDocumentoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OrganizacionDeVentaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CanalDeDistribucionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SectorField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReferenciaDelclienteField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string InterlocutorComercial1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NumeroDeInterlocutor1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string InterlocutorComercial2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NumeroDeInterlocutor2Field;
        
        private System.DateTime FechaDeCreacionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DocumentoReferenciaSapParaNCField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MotivodePedidoParaNCField;
        
        private System.DateTime FechaC12DePedidoDeVentasField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FactLegalEcuadorField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ClaveAccesoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TipoNcField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ClaseDeDocumento {
            get {
                return this.ClaseDeDocumentoField;
            }
            set {
                if ((object.ReferenceEquals(this.ClaseDeDocumentoField, value) != true)) {
                    this.ClaseDeDocumentoField = value;
                    this.RaisePropertyChanged("ClaseDeDocumento");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string OrganizacionDeVenta {
            get {
                return this.OrganizacionDeVentaField;
            }
            set {
                if ((object.ReferenceEquals(this.OrganizacionDeVentaField, value) != true)) {
                    this.OrganizacionDeVentaField = value;
                    this.RaisePropertyChanged("OrganizacionDeVenta");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string CanalDeDistribucion {
            get {
                return this.CanalDeDistribucionField;
            }
            set {
                if ((object.ReferenceEquals(this.CanalDeDistribucionField, value) != true)) {
                    this.CanalDeDistribucionField = value;
                    this.RaisePropertyChanged("CanalDeDistribucion");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string Sector {
            get {
                return this.SectorField;
            }
            set {
                if ((object.ReferenceEquals(this.SectorField, value) != true)) {
                    this.SectorField = value;
                    this.RaisePropertyChanged("Sector");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string ReferenciaDelcliente {
            get {
                return this.ReferenciaDelclienteField;
            }
            set {
                if ((object.ReferenceEquals(this.ReferenciaDelclienteField, value) != true)) {
                    this.ReferenciaDelclienteField = value;
                    this.RaisePropertyChanged("ReferenciaDelcliente");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string InterlocutorComercial1 {
            get {
                return this.InterlocutorComercial1Field;
            }
            set {
                if ((object.ReferenceEquals(this.InterlocutorComercial1Field, value) != true)) {
                    this.InterlocutorComercial1Field = value;
                    this.RaisePropertyChanged("InterlocutorComercial1");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string NumeroDeInterlocutor1 {
            get {
                return this.NumeroDeInterlocutor1Field;
            }
            set {
                if ((object.ReferenceEquals(this.NumeroDeInterlocutor1Field, value) != true)) {
                    this.NumeroDeInterlocutor1Field = value;
                    this.RaisePropertyChanged("NumeroDeInterlocutor1");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string InterlocutorComercial2 {
            get {
                return this.InterlocutorComercial2Field;
            }
            set {
                if ((object.ReferenceEquals(this.InterlocutorComercial2Field, value) != true)) {
                    this.InterlocutorComercial2Field = value;
                    this.RaisePropertyChanged("InterlocutorComercial2");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string NumeroDeInterlocutor2 {
            get {
                return this.NumeroDeInterlocutor2Field;
            }
            set {
                if ((object.ReferenceEquals(this.NumeroDeInterlocutor2Field, value) != true)) {
                    this.NumeroDeInterlocutor2Field = value;
                    this.RaisePropertyChanged("NumeroDeInterlocutor2");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=9)]
        public System.DateTime FechaDeCreacion {
            get {
                return this.FechaDeCreacionField;
            }
            set {
                if ((this.FechaDeCreacionField.Equals(value) != true)) {
                    this.FechaDeCreacionField = value;
                    this.RaisePropertyChanged("FechaDeCreacion");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string DocumentoReferenciaSapParaNC {
            get {
                return this.DocumentoReferenciaSapParaNCField;
            }
            set {
                if ((object.ReferenceEquals(this.DocumentoReferenciaSapParaNCField, value) != true)) {
                    this.DocumentoReferenciaSapParaNCField = value;
                    this.RaisePropertyChanged("DocumentoReferenciaSapParaNC");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string MotivodePedidoParaNC {
            get {
                return this.MotivodePedidoParaNCField;
            }
            set {
                if ((object.ReferenceEquals(this.MotivodePedidoParaNCField, value) != true)) {
                    this.MotivodePedidoParaNCField = value;
                    this.RaisePropertyChanged("MotivodePedidoParaNC");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=12)]
        public System.DateTime FechaC12DePedidoDeVentas {
            get {
                return this.FechaC12DePedidoDeVentasField;
            }
            set {
                if ((this.FechaC12DePedidoDeVentasField.Equals(value) != true)) {
                    this.FechaC12DePedidoDeVentasField = value;
                    this.RaisePropertyChanged("FechaC12DePedidoDeVentas");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public string FactLegalEcuador {
            get {
                return this.FactLegalEcuadorField;
            }
            set {
                if ((object.ReferenceEquals(this.FactLegalEcuadorField, value) != true)) {
                    this.FactLegalEcuadorField = value;
                    this.RaisePropertyChanged("FactLegalEcuador");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=14)]
        public string ClaveAcceso {
            get {
                return this.ClaveAccesoField;
            }
            set {
                if ((object.ReferenceEquals(this.ClaveAccesoField, value) != true)) {
                    this.ClaveAccesoField = value;
                    this.RaisePropertyChanged("ClaveAcceso");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public string TipoNc {
            get {
                return this.TipoNcField;
            }
            set {
                if ((object.ReferenceEquals(this.TipoNcField, value) != true)) {
                    this.TipoNcField = value;
                    this.RaisePropertyChanged("TipoNc");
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="I11Posiciones", Namespace="http://www.torrarex.com/")]
    public partial class I11Posiciones : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NumeroDePosicionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MaterialField;
        
        private long CantidadField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UnidadDeMedidaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NumeroDePosicionParaCondicionesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ClaseDeCondicionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ValorDeLaCondicionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MonedaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PuestodeExpedicionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NumeroDePosicionParaCondicionesDescuentosField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ClaseCondicionDescuentoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ValorCondicionDescuentoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TipoPosicionBonificadaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PosSuperiorPosBonificadaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NumeroDePosicionParaCondicionesIvaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ClaseDeCondicionIvaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ValorDeLaCondicionIvaField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LoteField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string NumeroDePosicion {
            get {
                return this.NumeroDePosicionField;
            }
            set {
                if ((object.ReferenceEquals(this.NumeroDePosicionField, value) != true)) {
                    this.NumeroDePosicionField = value;
                    this.RaisePropertyChanged("NumeroDePosicion");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string Material {
            get {
                return this.MaterialField;
            }
            set {
                if ((object.ReferenceEquals(this.MaterialField, value) != true)) {
                    this.MaterialField = value;
                    this.RaisePropertyChanged("Material");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public long Cantidad {
            get {
                return this.CantidadField;
            }
            set {
                if ((this.CantidadField.Equals(value) != true)) {
                    this.CantidadField = value;
                    this.RaisePropertyChanged("Cantidad");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string UnidadDeMedida {
            get {
                return this.UnidadDeMedidaField;
            }
            set {
                if ((object.ReferenceEquals(this.UnidadDeMedidaField, value) != true)) {
                    this.UnidadDeMedidaField = value;
                    this.RaisePropertyChanged("UnidadDeMedida");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string NumeroDePosicionParaCondiciones {
            get {
                return this.NumeroDePosicionParaCondicionesField;
            }
            set {
                if ((object.ReferenceEquals(this.NumeroDePosicionParaCondicionesField, value) != true)) {
                    this.NumeroDePosicionParaCondicionesField = value;
                    this.RaisePropertyChanged("NumeroDePosicionParaCondiciones");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string ClaseDeCondicion {
            get {
                return this.ClaseDeCondicionField;
            }
            set {
                if ((object.ReferenceEquals(this.ClaseDeCondicionField, value) != true)) {
                    this.ClaseDeCondicionField = value;
                    this.RaisePropertyChanged("ClaseDeCondicion");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string ValorDeLaCondicion {
            get {
                return this.ValorDeLaCondicionField;
            }
            set {
                if ((object.ReferenceEquals(this.ValorDeLaCondicionField, value) != true)) {
                    this.ValorDeLaCondicionField = value;
                    this.RaisePropertyChanged("ValorDeLaCondicion");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string Moneda {
            get {
                return this.MonedaField;
            }
            set {
                if ((object.ReferenceEquals(this.MonedaField, value) != true)) {
                    this.MonedaField = value;
                    this.RaisePropertyChanged("Moneda");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string PuestodeExpedicion {
            get {
                return this.PuestodeExpedicionField;
            }
            set {
                if ((object.ReferenceEquals(this.PuestodeExpedicionField, value) != true)) {
                    this.PuestodeExpedicionField = value;
                    this.RaisePropertyChanged("PuestodeExpedicion");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string NumeroDePosicionParaCondicionesDescuentos {
            get {
                return this.NumeroDePosicionParaCondicionesDescuentosField;
            }
            set {
                if ((object.ReferenceEquals(this.NumeroDePosicionParaCondicionesDescuentosField, value) != true)) {
                    this.NumeroDePosicionParaCondicionesDescuentosField = value;
                    this.RaisePropertyChanged("NumeroDePosicionParaCondicionesDescuentos");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string ClaseCondicionDescuento {
            get {
                return this.ClaseCondicionDescuentoField;
            }
            set {
                if ((object.ReferenceEquals(this.ClaseCondicionDescuentoField, value) != true)) {
                    this.ClaseCondicionDescuentoField = value;
                    this.RaisePropertyChanged("ClaseCondicionDescuento");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string ValorCondicionDescuento {
            get {
                return this.ValorCondicionDescuentoField;
            }
            set {
                if ((object.ReferenceEquals(this.ValorCondicionDescuentoField, value) != true)) {
                    this.ValorCondicionDescuentoField = value;
                    this.RaisePropertyChanged("ValorCondicionDescuento");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string TipoPosicionBonificada {
            get {
                return this.TipoPosicionBonificadaField;
            }
            set {
                if ((object.ReferenceEquals(this.TipoPosicionBonificadaField, value) != true)) {
                    this.TipoPosicionBonificadaField = value;
                    this.RaisePropertyChanged("TipoPosicionBonificada");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public string PosSuperiorPosBonificada {
            get {
                return this.PosSuperiorPosBonificadaField;
            }
            set {
                if ((object.ReferenceEquals(this.PosSuperiorPosBonificadaField, value) != true)) {
                    this.PosSuperiorPosBonificadaField = value;
                    this.RaisePropertyChanged("PosSuperiorPosBonificada");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=14)]
        public string NumeroDePosicionParaCondicionesIva {
            get {
                return this.NumeroDePosicionParaCondicionesIvaField;
            }
            set {
                if ((object.ReferenceEquals(this.NumeroDePosicionParaCondicionesIvaField, value) != true)) {
                    this.NumeroDePosicionParaCondicionesIvaField = value;
                    this.RaisePropertyChanged("NumeroDePosicionParaCondicionesIva");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public string ClaseDeCondicionIva {
            get {
                return this.ClaseDeCondicionIvaField;
            }
            set {
                if ((object.ReferenceEquals(this.ClaseDeCondicionIvaField, value) != true)) {
                    this.ClaseDeCondicionIvaField = value;
                    this.RaisePropertyChanged("ClaseDeCondicionIva");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=16)]
        public string ValorDeLaCondicionIva {
            get {
                return this.ValorDeLaCondicionIvaField;
            }
            set {
                if ((object.ReferenceEquals(this.ValorDeLaCondicionIvaField, value) != true)) {
                    this.ValorDeLaCondicionIvaField = value;
                    this.RaisePropertyChanged("ValorDeLaCondicionIva");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=17)]
        public string Lote {
            get {
                return this.LoteField;
            }
            set {
                if ((object.ReferenceEquals(this.LoteField, value) != true)) {
                    this.LoteField = value;
                    this.RaisePropertyChanged("Lote");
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
