-- EasyGestionEmpresarial schema in PostgreSQL form; another database's schema X.Y is schema x_y.
CREATE SCHEMA dbo;
CREATE SCHEMA com;
CREATE SCHEMA cli;
CREATE SCHEMA par;
CREATE SCHEMA sap;
CREATE SCHEMA easygestionhistorico_dbo;
CREATE SCHEMA easyseguridad_dbo;
CREATE SCHEMA easycontabilidad_dbo;
CREATE SCHEMA zalvenorempresarial_dbo;
CREATE SCHEMA zalvenorempresarial_com;
CREATE SCHEMA ite_integradorsap_conta;
CREATE SCHEMA catalogo_dbo;

-- Articles, stock, units
CREATE TABLE dbo.tbl_articulos (
  Compania varchar(3),
  codigo varchar(20),
  descripcion varchar(200),
  status varchar(1),
  es_psicotropico varchar(1),
  valor_POS integer,
  unidad_distribucion varchar(10),
  PVF numeric(18,4),
  PVP numeric(18,4),
  PPP numeric(18,4),
  iva integer,
  linea varchar(10),
  clase varchar(10),
  com_convertibilidad integer,
  tiene_bonificacion varchar(1),
  reservados integer,
  min_existencias integer,
  stock integer
);
CREATE TABLE dbo.tbl_bodegaproducto (
  Compania varchar(3),
  codigo varchar(20),
  idbodega varchar(3),
  existencias integer,
  reservados integer,
  min_existencias integer,
  ubicacion_despacho varchar(50)
);
CREATE TABLE dbo.tbl_unidadmedida (idunidadmedida varchar(10), abreviatura varchar(10));
CREATE TABLE dbo.tbl_articulos_codigosbarra (Compania varchar(3), codigo varchar(20), codigo_barra varchar(30), es_principal varchar(1), es_caja varchar(1));
CREATE TABLE dbo.tbl_bodegas (idbodega varchar(3), nombre varchar(100));
CREATE TABLE sap.tbl_StockSap (ss_item_id varchar(20), ss_almacen varchar(4), ss_tienda varchar(4), bp_stock_actual integer);
CREATE TABLE dbo.tbl_IVA (codigo integer, porcentaje numeric(5,2));
CREATE TABLE catalogo_dbo.CAT_FotoArticulo (fot_id_foto bigint, fot_medio_foto bytea);
CREATE TABLE dbo.RM_RecibirDetalleFacturaLote (rfl_codigo varchar(20), rfl_lote varchar(30), rfl_fecha_cad date);
CREATE TABLE easygestionhistorico_dbo.RM_RecibirDetalleFacturaLote_1 (LIKE dbo.RM_RecibirDetalleFacturaLote);

-- Clients, sellers, users, settings
CREATE TABLE dbo.tbl_clientes (
  tipo_idcliente varchar(2),
  numero_idcliente varchar(20),
  nombre_razon varchar(200),
  nombre_comercial varchar(200),
  email varchar(200),
  vendedor varchar(10),
  cod_ciudad varchar(10),
  venta_minima_pedido numeric(18,2)
);
CREATE TABLE dbo.tbl_direcciones (id_direccion integer, numero_idcliente varchar(20), direccion varchar(300));
CREATE TABLE cli.tbl_ClienteSAP (cct_numero_id_cliente varchar(20), cct_codigo_sap varchar(20));
CREATE TABLE dbo.tbl_vendedores (codigo_vendedor varchar(10), nombre_vendedor varchar(100), email_vendedor varchar(200), codigo_ejecutivo_cuenta integer);
CREATE TABLE dbo.tbl_ejecutivo_cuenta_clientes (id_ejecutivo_cuenta_clientes integer, descripcion varchar(100), email varchar(200), NombreCorto varchar(50), ecc_telefono varchar(20), ecc_extencion varchar(10));
CREATE TABLE dbo.com_vendedores_bajar (codigo_vendedor varchar(10), usuario varchar(50));
CREATE TABLE dbo.com_usuarios (NombreCorto varchar(50), Nombre varchar(100), Apellido varchar(100), codigo_vendedor varchar(10));
CREATE VIEW dbo.v_com_bajar_Usuarios AS SELECT * FROM dbo.com_usuarios;
CREATE TABLE easyseguridad_dbo.usuarios (NombreCorto varchar(50), Nombre varchar(100), Apellido varchar(100));
CREATE TABLE dbo.com_autorizacion_maquina (nombremaquina varchar(100), autorizado varchar(1));
CREATE TABLE par.tbl_par_EjecucionEasyGestionEmpresarialSAP (eje_sistema varchar(50), eje_ejecucion varchar(20));
CREATE TABLE dbo.GE_LicenciasPsicotropicos (glp_id_cliente varchar(20), glp_numero_licencia varchar(50), glp_fecha_emision date, glp_fecha_caducidad date, glp_estado varchar(20));
-- v_com_bajar_bonificaciones: view over com_bonificaciones (the DataTable name VerificarBonificacionMatriz gives it)
CREATE TABLE dbo.com_bonificaciones (codigo varchar(20), nivel_bonificacion integer, cantidad integer, bonificacion integer);
CREATE VIEW dbo.v_com_bajar_bonificaciones AS SELECT * FROM dbo.com_bonificaciones;

-- Orders (grabarpedido saves through guardarvariastablas)
CREATE TABLE dbo.com_orden_pedidos (
  numero_ordenpedido integer PRIMARY KEY,
  fecha_ingreso timestamp,
  tipo_idcliente varchar(2),
  numero_idcliente varchar(20),
  id_direccion integer,
  codigo_vendedor varchar(10),
  usuario_digitador varchar(50),
  autorizador_comercial varchar(50),
  fecha_autorizacion_com timestamp,
  autorizacion_financiera varchar(50),
  fecha_autorizacion_finan timestamp,
  observaciones_autorizacion varchar(500),
  observaciones_factura varchar(500),
  estado_pedido varchar(2),
  estado_cierre varchar(2),
  aplica_prontopago varchar(1),
  total numeric(18,2),
  forma_pago varchar(10),
  fecha_aprobacion timestamp,
  subtotal numeric(18,2),
  total_iva numeric(18,2),
  descuentos numeric(18,2),
  base_siniva numeric(18,2),
  base_iva numeric(18,2),
  ciudad varchar(10),
  codigo_origen integer,
  fecha_factura timestamp,
  opd_codigo_oc varchar(50),
  opd_cargado_sap varchar(1),
  opd_es_gratuito varchar(1)
);
CREATE TABLE dbo.com_detalle_ordenpedido (
  id_orden_pedido_detalle integer GENERATED BY DEFAULT AS IDENTITY,
  numero_ordenpedido integer,
  numero_item integer,
  lleva_iva integer,
  compania varchar(3),
  codigo_articulo varchar(20),
  codigo_barra varchar(30),
  unidad_medida_existencia varchar(10),
  pvf numeric(18,4),
  pvp numeric(18,4),
  cantidad_pedida integer,
  cantidad_facturada integer,
  cantidad_despachada integer,
  bonificacion integer,
  descuento_convertibilidad numeric(18,2),
  descuento_especial numeric(18,2),
  subtotal numeric(18,2),
  autorizacion varchar(10),
  es_premio varchar(1),
  total numeric(18,2),
  PRIMARY KEY (numero_ordenpedido, numero_item)
);
CREATE TABLE dbo.com_articulos_sin_stock (
  secuencia integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY,
  fecha timestamp,
  codigo varchar(20),
  cantidad integer,
  bonificacion integer,
  tipo varchar(2),
  usuario varchar(50),
  ass_min_existencias integer,
  ass_stock_sap integer,
  ass_reservados integer
);

-- Invoices, receivables, payables
CREATE TABLE dbo.tbl_maestrofact (
  Compania varchar(3),
  Sucursal varchar(3),
  Oficina varchar(3),
  numero_factura integer,
  serie_factura varchar(30),
  fecha_factura timestamp,
  numero_idcliente varchar(20),
  direccion integer,
  numero_devolucion integer,
  estatus varchar(1),
  subtotal numeric(18,2),
  ValorIva numeric(18,2),
  totalfactura numeric(18,2)
);
CREATE TABLE dbo.tbl_detallefact (
  Compania varchar(3),
  Sucursal varchar(3),
  Oficina varchar(3),
  tipo_documento varchar(2),
  numero_factura integer,
  codigo_producto varchar(20),
  secuencial integer,
  cantidad integer,
  precio numeric(18,4),
  descuento numeric(18,2),
  precio_total numeric(18,2),
  codigo_motivo varchar(10),
  cantidad_devuelta integer,
  cantidad_entregada integer,
  excento_iva varchar(1),
  costo numeric(18,4),
  tipoproducto varchar(10),
  comision numeric(18,2),
  IdTaxGroup varchar(10),
  tipolinea varchar(10),
  comentario varchar(500),
  Descripcion varchar(200),
  valor_ice numeric(18,2),
  valor_iva numeric(18,2),
  tipo varchar(10),
  Rangos_Referencia varchar(50),
  serie_factura varchar(30),
  Total_Ice_Item numeric(18,2),
  Total_Iva_Item numeric(18,2),
  observacion_det varchar(500),
  Descuento_Factura numeric(18,2)
);
CREATE TABLE easygestionhistorico_dbo.tbl_maestrofact_1 (LIKE dbo.tbl_maestrofact);
CREATE TABLE easygestionhistorico_dbo.tbl_detallefact_1 (LIKE dbo.tbl_detallefact);
CREATE TABLE dbo.tbl_cxcobrar (
  serie_factura varchar(30),
  FechaRegistro timestamp,
  valor_apagar numeric(18,2),
  valor_pagado numeric(18,2),
  numero_factura_origen integer,
  fecha_apagar date,
  estado varchar(1),
  tipo_documento varchar(1),
  numero_idcliente varchar(20)
);
CREATE TABLE dbo.tbl_cxpagar (numero_factura varchar(30), valor_apagar numeric(18,2), valor_pagado numeric(18,2), fecha_documento timestamp, tipo_documento varchar(1), estado varchar(1), numero_idcliente varchar(20));

-- Returns (EF6 inserts the header and reads back dev_numero_devolucion)
CREATE TABLE dbo.tbl_tipodevclientes (tipo varchar(10), descripcion varchar(100), tipo_mov varchar(10), estado varchar(1), porcentaje numeric(5,2));
CREATE TABLE dbo.tbl_tipocausa (tipo_causa varchar(10), descripcion varchar(100), abreviatura varchar(10), estado varchar(1));
CREATE TABLE com.tbl_DevolucionesComercial_cab (
  dev_numero_devolucion integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY,
  dev_usuario varchar(50),
  dev_numero_idcliente varchar(20),
  dev_fecha_devolucion timestamp,
  dev_total numeric(18,4),
  dev_serie_devolucion varchar(50),
  dev_subtotal numeric(18,4),
  dev_descuento numeric(18,4),
  dev_tarifa_12 numeric(18,4),
  dev_tarifa_0 numeric(18,4),
  dev_iva numeric(18,4),
  dev_tipo varchar(10),
  dev_causa varchar(10),
  dev_estado varchar(20),
  dev_guia varchar(50),
  dev_padre integer
);
CREATE TABLE com.tbl_DevolucionesComercial_det (
  ded_id integer GENERATED BY DEFAULT AS IDENTITY PRIMARY KEY,
  dev_numero_devolucion integer,
  ded_numero_detalle integer,
  ded_codigo_producto varchar(20),
  ded_serie_factura varchar(30),
  ded_lote varchar(30),
  ded_fecha_expiracion timestamp,
  ded_entero integer,
  ded_unidad integer,
  ded_precio_venta numeric(18,4),
  ded_descuento numeric(18,4),
  ded_total numeric(18,4),
  ded_estado varchar(50),
  ded_valido varchar(1),
  ded_fecha_registro timestamp
);
-- ZalvenorEmpresarial is this same database under its other name: updatable pass-through views
CREATE VIEW zalvenorempresarial_com.tbl_DevolucionesComercial_cab AS SELECT * FROM com.tbl_DevolucionesComercial_cab;
CREATE TABLE ite_integradorsap_conta.tbl_DeudoresPartidas (dep_nc_devolucion integer, dep_nro_documento varchar(30), dep_anio varchar(4), dep_cliente varchar(20));

-- Collections: receipts, deposits, receipt sequences, banks
CREATE TABLE dbo.com_tbl_RegistroReciboPago (
  rrp_usuario varchar(50),
  rrp_nombre_usuario varchar(100),
  rrp_ruc_cliente varchar(20),
  rrp_nombre_cliente varchar(200),
  rrp_tipo_pago varchar(30),
  rrp_nro_documento varchar(30),
  rrp_nro_nota_devolucion varchar(30),
  rrp_nro_cheque varchar(30),
  rrp_nro_cuenta varchar(30),
  rrp_banco varchar(100),
  rrp_porcentaje numeric(18,2),
  rrp_valor_factura numeric(18,2),
  rrp_saldo_factura numeric(18,2),
  rrp_valor_acobrar numeric(18,2),
  rrp_fecha_pago date,
  rrp_observacion varchar(500),
  rrp_secuencial varchar(30),
  rrp_estado_secuencial varchar(20),
  rrp_observaciones_recibo varchar(500),
  rrp_fecha_registro timestamp,
  rrp_retencion varchar(30),
  rrp_autorizacion varchar(50),
  rrp_impuesto varchar(20),
  rrp_validez date,
  rrp_nomenclatura varchar(50),
  rrp_posfechado varchar(1),
  rrp_estado_deposito varchar(30),
  rrp_serie_factura varchar(30),
  rrp_orden integer,
  rrp_cuenta_cheque varchar(30),
  rrp_observacion_anulacion varchar(500)
);
CREATE VIEW zalvenorempresarial_dbo.com_tbl_RegistroReciboPago AS SELECT * FROM dbo.com_tbl_RegistroReciboPago;
CREATE TABLE com.tbl_DepositosRecibosCobro (
  dep_secuencial varchar(30),
  dep_ruc varchar(20),
  dep_nombres varchar(200),
  dep_valor numeric(18,2),
  dep_banco varchar(100),
  dep_cuenta varchar(30),
  dep_documento bigint,
  dep_fecha date,
  dep_fecha_registro timestamp,
  dep_orden integer
);
CREATE TABLE dbo.com_tbl_AdministracionSecuencialRecibos (asr_id_recibo integer, asr_usuario_vendedor varchar(50), asr_secuencial_inicial integer, asr_secuencial_final integer, asr_ultima_secuencia integer, asr_estado_secuencial varchar(20));
CREATE TABLE com.tbl_NomenclaturaComercial (nom_codigo varchar(20), nom_descripcion varchar(200), nom_estado varchar(20));
CREATE TABLE com.tbl_RetencionesComercial (ret_codigo varchar(20), ret_descripcion varchar(200), ret_porcentaje numeric(5,2), ret_tipo varchar(20));
CREATE TABLE easycontabilidad_dbo.BCO_BANCO (banco varchar(10), descripcion varchar(100), estado varchar(1));
CREATE TABLE easycontabilidad_dbo.BCO_CUENTA (cuenta varchar(20), nombrecuenta varchar(100), numero varchar(30), estado varchar(1));

-- Inventory counts (the INSERT without column list relies on PV_INVENTARIO_TOTAL_DETALLE_USUARIO's column order)
CREATE TABLE dbo.PV_INVENTARIO_TOTAL (cod_inventario varchar(20), estado varchar(20), conteo integer);
CREATE TABLE dbo.PV_INVENTARIO_TOTAL_DETALLE (cod_inventario varchar(20), sucursal varchar(3), oficina varchar(3), idbodega varchar(3), codigo varchar(20), estado varchar(20));
CREATE TABLE dbo.PV_INVENTARIO_TOTAL_DETALLE_USUARIO (cod_inventario varchar(20), sucursal varchar(3), oficina varchar(3), idbodega varchar(3), codigo varchar(20), usuario varchar(50), conteo integer, cantidad integer, fecha_asignacion timestamp, fecha_conteo timestamp, contado varchar(1));

-- Functions
CREATE FUNCTION com.fn_TryParseInt(valor text) RETURNS integer LANGUAGE plpgsql IMMUTABLE AS $$
BEGIN RETURN trim(valor)::integer; EXCEPTION WHEN others THEN RETURN NULL; END $$;
CREATE FUNCTION dbo.FN_GEN_SplitString(texto text, separador text) RETURNS TABLE (numfila integer, SPLITDATA varchar) LANGUAGE sql IMMUTABLE AS $$
SELECT n::integer, s::varchar FROM unnest(string_to_array(texto, separador)) WITH ORDINALITY AS t(s, n) $$;
-- units still returnable (invoiced units - returned units, never below 0) split into whole packs of valor_pos and loose units
CREATE FUNCTION com.fn_DevolucionPendienteUnidades(unidades numeric, devueltas numeric, valor_pos numeric) RETURNS TABLE (disponible_entero integer, disponible_fraccion integer) LANGUAGE sql IMMUTABLE AS $$
SELECT div(p, v)::integer, mod(p, v)::integer
FROM (SELECT CASE WHEN unidades - coalesce(devueltas, 0) < 0 THEN 0 ELSE unidades - coalesce(devueltas, 0) END AS p,
             CASE WHEN valor_pos > 0 THEN valor_pos ELSE 1 END AS v) x $$;
