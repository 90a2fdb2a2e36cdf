/*
 * Tests the data provider controller in both directions against the in-memory SAP stub and the
 * external ODBC database. HACIASAP changes built as DataSets go through Controlador.Sincronizar
 * and are read back from SAP business objects. DESDESAP runs start from records written straight
 * into SAP and are checked as rows of the external tables and as the last line of Integracion.log.
 * Stub records and external rows outlast each test, so keys join a short prefix to Apoyo.Corrida
 * to keep tests and runs apart. The stub gives each loaded object its own copy of a record, so
 * tests load objects again with GetByKey to see what a synchronization stored. The last test
 * repeats one scenario in a second application domain, which has to generate its wrapper first.
 */
namespace Pruebas
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using SAPbobsCOM;
    using SAPB1;
    using Common;
    using com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs;
    using Xunit;
    using ControladorIntegracion = com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.Controlador.Controlador;
    using Controlador = com.brimerel.lanbeVex.SAP.Componentes.ProveedorDatos.Modelo.Controlador.Controlador;

    public class PruebasProveedor
    {
        /// <summary>
        /// Steps through the loaded item's warehouse lines with SetCurrentLine and leaves the last
        /// one current. An item that was never loaded still has one empty line in the stub, so it
        /// gives a single empty code, not an empty list.
        /// </summary>
        private static List<string> Almacenes(Items unArticulo)
        {
            List<string> unosAlmacenes = new List<string>();
            for (int i = 0; i < unArticulo.WhsInfo.Count; i++)
            {
                unArticulo.WhsInfo.SetCurrentLine(i);
                unosAlmacenes.Add(unArticulo.WhsInfo.WarehouseCode);
            }
            return unosAlmacenes;
        }

        [Fact]
        public void CamposDeUsuarioDeUnObjetoYDeSusLineas()
        {
            // The stub's GetBusinessObject throws on a company that is not connected, so the
            // shared company is connected before any SAP read.
            ControladorIntegracion.ConectarCompania();
            List<TipoPropiedadVO> unosCampos = Controlador.ObtenerCamposUsuario("oItems", "Items");
            Assert.Equal(new[] { "U_Fuente", "U_Peso" }, unosCampos.Select(c => c.Nombre));
            Assert.Equal(new[] { "db_Alpha", "db_Float" }, unosCampos.Select(c => c.Tipo.Nombre));
            Assert.All(unosCampos, c => Assert.Equal("CampoUsuario", c.TipoPropiedad));
            // A dotted path names a line collection under the object: Items.WhsInfo gives its one
            // field. A path to no known collection gives an empty list, not an error.
            Assert.Equal("U_Ubicacion", Controlador.ObtenerCamposUsuario("oItems", "Items.WhsInfo").Single().Nombre);
            Assert.Equal("U_Cargo", Controlador.ObtenerCamposUsuario("oBusinessPartners", "BusinessPartners.ContactEmployees").Single().Nombre);
            Assert.Empty(Controlador.ObtenerCamposUsuario("oItems", "Items.Desconocido"));
        }

        [Fact]
        public void HaciaSapAdicionaActualizaYRemueveUnArticuloConLineas()
        {
            string unCodigo = "HA-" + Apoyo.Corrida;
            // Articulo sends ItemCode as the key, one price line (list 2, price 7.25) and one
            // ALMACENES table per warehouse, each carrying the warehouse count. Resultado is the
            // string true and LLaveObjeto the new key.
            Hashtable unaRespuesta = Controlador.Sincronizar(Apoyo.Articulo("ART-ADD", unCodigo, "Tuerca", "01", "02"));
            Assert.Equal("true", unaRespuesta["Resultado"]);
            Assert.Equal(unCodigo, unaRespuesta["LLaveObjeto"]);
            Items unArticulo = (Items)Apoyo.ObjetoSap(BoObjectTypes.oItems);
            Assert.True(unArticulo.GetByKey(unCodigo));
            Assert.Equal("Tuerca", unArticulo.ItemName);
            Assert.Equal("Pruebas", unArticulo.UserFields.Fields.Item("U_Fuente").Value);
            Assert.Equal(new[] { "01", "02" }, Almacenes(unArticulo));
            Assert.Equal(7.25, unArticulo.PriceList.Price);
            Assert.Equal(2, unArticulo.PriceList.PriceList);

            // Each line of an update goes to its own line number
            Assert.Equal("true", Controlador.Sincronizar(Apoyo.Articulo("ART-UPD", unCodigo, "Tuerca fina", "01", "03"))["Resultado"]);
            // A fresh object is loaded because the earlier one still holds its own copy of the
            // record from before the update.
            unArticulo = (Items)Apoyo.ObjetoSap(BoObjectTypes.oItems);
            unArticulo.GetByKey(unCodigo);
            Assert.Equal("Tuerca fina", unArticulo.ItemName);
            Assert.Equal(new[] { "01", "03" }, Almacenes(unArticulo));

            Assert.Equal("true", Controlador.Sincronizar(Apoyo.Articulo("ART-DEL", unCodigo, "", "01"))["Resultado"]);
            Assert.False(((Items)Apoyo.ObjetoSap(BoObjectTypes.oItems)).GetByKey(unCodigo));
            // The last log line holds tab-separated fields: synchronization code, ART-1, the
            // operation, the direction, True for success and the key as name=value.
            Assert.Contains("ART-DEL\tART-1\tDelete\tHACIASAP\tTrue\tItemCode=" + unCodigo, Apoyo.UltimoLog());

            // A key name padded with spaces still finds the line tables
            DataSet unCambio = Apoyo.Articulo("ART-ADD", unCodigo + "P", "Tuerca", "01", "02");
            // Column 2 of table 0 is Llave. The value table names keep the plain ItemCode, so the
            // test passes only if the padding is ignored when the tables are matched.
            unCambio.Tables[0].Rows[0][2] = "ItemCode  ";
            Assert.Equal("true", Controlador.Sincronizar(unCambio)["Resultado"]);
            unArticulo = (Items)Apoyo.ObjetoSap(BoObjectTypes.oItems);
            unArticulo.GetByKey(unCodigo + "P");
            Assert.Equal(new[] { "01", "02" }, Almacenes(unArticulo));
        }

        [Fact]
        public void HaciaSapUnSocioConDosColeccionesDeLineasYSuTipoPorEnumeracion()
        {
            string unCodigo = "HS-" + Apoyo.Corrida;
            Hashtable unaRespuesta = Controlador.Sincronizar(Apoyo.Cambio("SOCIOS", "SOC-ADD", "CardCode", unCodigo)
                .Valores("SOCIOS-CardCode", null, "CODIGO", unCodigo, "NOMBRE", "Ferretería", "TIPO", "S")
                .Valores("CONTACTOS-CardCode-1", "2", "NOMBRE", "Ana")
                .Valores("CONTACTOS-CardCode-2", null, "NOMBRE", "Luis")
                .Valores("DIRECCIONES-CardCode-1", "1", "DIRECCION", "Principal"));
            Assert.Equal("true", unaRespuesta["Resultado"]);
            BusinessPartners unSocio = (BusinessPartners)Apoyo.ObjetoSap(BoObjectTypes.oBusinessPartners);
            Assert.True(unSocio.GetByKey(unCodigo));
            // TIPO S reaches CardType through SBObob: S is one character whose code, 83, is a
            // BoCardTypes member, so it converts to cSupplier.
            Assert.Equal(BoCardTypes.cSupplier, unSocio.CardType);
            Assert.Equal(2, unSocio.ContactEmployees.Count);
            unSocio.ContactEmployees.SetCurrentLine(1);
            Assert.Equal("Luis", unSocio.ContactEmployees.Name);
            Assert.Equal(1, unSocio.Addresses.Count);
            Assert.Equal("Principal", unSocio.Addresses.AddressName);

            // A value that is not one of the enum's valid values fails the whole change
            Assert.Equal("false", Controlador.Sincronizar(Apoyo.Cambio("SOCIOS", "SOC-ADD", "CardCode", unCodigo + "X")
                .Valores("SOCIOS-CardCode", null, "CODIGO", unCodigo + "X", "NOMBRE", "", "TIPO", "Z")
                .Valores("CONTACTOS-CardCode-1", "1", "NOMBRE", "Ana")
                .Valores("DIRECCIONES-CardCode-1", "1", "DIRECCION", "Principal"))["Resultado"]);
        }

        [Fact]
        public void HaciaSapUnaTablaDeUsuario()
        {
            string unCodigo = "HM-" + Apoyo.Corrida;
            Hashtable unaRespuesta = Controlador.Sincronizar(Apoyo.Cambio("MARCAS", "MAR-ADD", "Code", unCodigo)
                .Valores("MARCAS-Code", null, "CODIGO", unCodigo, "NOMBRE", "Acme", "PAIS", "CO"));
            Assert.Equal("true", unaRespuesta["Resultado"]);
            ControladorIntegracion.ConectarCompania();
            // User tables are reached through UserTables.Item, not GetBusinessObject; the stub
            // accepts MARCAS because it has user field definitions.
            UserTable unaTabla = ConexionVO.Compania.UserTables.Item("MARCAS");
            Assert.True(unaTabla.GetByKey(unCodigo));
            // NOMBRE lands in Name and PAIS in the user field U_Pais, under the key Code.
            Assert.Equal("Acme", unaTabla.Name);
            Assert.Equal("CO", unaTabla.UserFields.Fields.Item("U_Pais").Value);

            // What SAP refuses fails the change: a code added twice, a code removed twice
            Assert.Equal("false", Controlador.Sincronizar(Apoyo.Cambio("MARCAS", "MAR-ADD", "Code", unCodigo)
                .Valores("MARCAS-Code", null, "CODIGO", unCodigo, "NOMBRE", "Otra", "PAIS", "PE"))["Resultado"]);
            // A delete change is only the key table, with no value tables.
            Assert.Equal("true", Controlador.Sincronizar(Apoyo.Cambio("MARCAS", "MAR-DEL", "Code", unCodigo))["Resultado"]);
            Assert.False(ConexionVO.Compania.UserTables.Item("MARCAS").GetByKey(unCodigo));
            Assert.Equal("false", Controlador.Sincronizar(Apoyo.Cambio("MARCAS", "MAR-DEL", "Code", unCodigo))["Resultado"]);
        }

        [Fact]
        public void HaciaSapUnaTablaSinObjetoRespondeFalse()
        {
            // No object is configured for DESCONOCIDA. The change fails without an exception, and
            // LLaveObjeto is the empty string rather than null.
            Hashtable unaRespuesta = Controlador.Sincronizar(Apoyo.Cambio("DESCONOCIDA", "ART-ADD", "ItemCode", "X"));
            Assert.Equal("false", unaRespuesta["Resultado"]);
            Assert.Equal("", unaRespuesta["LLaveObjeto"]);
        }

        [Fact]
        public void HaciaSapUnValorObligatorioVacioTomaSuDefectoYFallaSinEl()
        {
            // One code serves both the item and the partner below; the stub keeps records per
            // object type, so the two do not meet.
            string unCodigo = "HO-" + Apoyo.Corrida;
            Assert.Equal("true", Controlador.Sincronizar(Apoyo.Cambio("ARTICULOS", "ART-ADD", "ItemCode", unCodigo)
                .Valores("ARTICULOS-ItemCode", null, "CODIGO", unCodigo, "NOMBRE", "", "FUENTE", "Pruebas")
                .Valores("PRECIOS-ItemCode-1", "1", "LISTA", "", "PRECIO", "7.25")
                .Valores("ALMACENES-ItemCode-1", "1", "ALMACEN", "01"))["Resultado"]);
            Items unArticulo = (Items)Apoyo.ObjetoSap(BoObjectTypes.oItems);
            unArticulo.GetByKey(unCodigo);
            // An empty NOMBRE takes the default Sin nombre and an empty LISTA the price list 1, so
            // the add succeeds.
            Assert.Equal("Sin nombre", unArticulo.ItemName);
            Assert.Equal(1, unArticulo.PriceList.PriceList);

            // CardType's default is converted through its enum too
            Assert.Equal("true", Controlador.Sincronizar(Apoyo.Cambio("SOCIOS", "SOC-ADD", "CardCode", unCodigo)
                .Valores("SOCIOS-CardCode", null, "CODIGO", unCodigo, "NOMBRE", "", "TIPO", "")
                .Valores("CONTACTOS-CardCode-1", "1", "NOMBRE", "Ana")
                .Valores("DIRECCIONES-CardCode-1", "1", "DIRECCION", "Principal"))["Resultado"]);
            BusinessPartners unSocio = (BusinessPartners)Apoyo.ObjetoSap(BoObjectTypes.oBusinessPartners);
            unSocio.GetByKey(unCodigo);
            Assert.Equal(BoCardTypes.cCustomer, unSocio.CardType);

            // ItemCode is required and has no default; a line's required value likewise
            Assert.Equal("false", Controlador.Sincronizar(Apoyo.Articulo("ART-ADD", "", "Sin código", "01"))["Resultado"]);
            // A failed change leaves its reason in the last log line: the required-value message
            // and, for a line, its number counted from 1.
            Assert.Contains("ItemCode es de carácter obligatorio", Apoyo.UltimoLog());
            Assert.Equal("false", Controlador.Sincronizar(Apoyo.Articulo("ART-ADD", unCodigo + "L", "Tuerca", ""))["Resultado"]);
            Assert.Contains("WarehouseCode es de carácter obligatorio y no existe ningún valor para la línea 1", Apoyo.UltimoLog());
            Assert.Contains("\tHACIASAP\tFalse\t", Apoyo.UltimoLog());
        }

        /// <summary>An item written straight into SAP: no name, two warehouses with one cycle count each.</summary>
        private static void ArticuloEnSap(string unCodigo)
        {
            Items unArticulo = (Items)Apoyo.ObjetoSap(BoObjectTypes.oItems);
            // ItemName is left unset, so the stub reads it as the empty string, which the export
            // writes as Sin nombre.
            unArticulo.ItemCode = unCodigo;
            unArticulo.PriceList.PriceList = 1;
            unArticulo.PriceList.Price = 3.5;
            // Each WhsInfo.Add() moves to a new empty line, so the loop ends with 01, 02 and an
            // empty third line. The stub drops lines with nothing set when it stores the record,
            // leaving two warehouses. ItemCycleCount lives on the current warehouse line, so C01
            // goes with 01 and C02 with 02.
            foreach (string unAlmacen in new[] { "01", "02" })
            {
                unArticulo.WhsInfo.WarehouseCode = unAlmacen;
                unArticulo.WhsInfo.ItemCycleCount.CycleCode = "C" + unAlmacen;
                unArticulo.WhsInfo.Add();
            }
            Assert.Equal(0, unArticulo.Add());
        }

        [Fact]
        public void DesdeSapAdicionaActualizaYBorraUnArticuloConSusLineas()
        {
            string unCodigo = "DA-" + Apoyo.Corrida;
            ArticuloEnSap(unCodigo);
            Assert.True(Apoyo.DesdeSap("oItems", "ART-SAP-ADD", "ItemCode", unCodigo));
            // Filas orders by the first column, so each expected list is given in sorted order.
            Assert.Equal(new[] { "Sin nombre" }, Apoyo.Filas("ARTICULOS", "NOMBRE", unCodigo));
            Assert.Equal(new[] { "3.5" }, Apoyo.Filas("PRECIOS", "PRECIO", unCodigo));
            Assert.Equal(new[] { "01", "02" }, Apoyo.Filas("ALMACENES", "ALMACEN", unCodigo));
            Assert.Equal(new[] { "C01", "C02" }, Apoyo.Filas("CONTEOS", "CICLO", unCodigo));
            Assert.Equal(new[] { "SAPB1" }, Apoyo.Filas("ARTICULOS", "OrigenDatos", unCodigo));

            // An update deletes the rows and inserts them again
            Items unArticulo = (Items)Apoyo.ObjetoSap(BoObjectTypes.oItems);
            unArticulo.GetByKey(unCodigo);
            unArticulo.ItemName = "Arandela";
            unArticulo.Update();
            Assert.True(Apoyo.DesdeSap("oItems", "ART-SAP-UPD", "ItemCode", unCodigo));
            Assert.Equal(new[] { "Arandela" }, Apoyo.Filas("ARTICULOS", "NOMBRE", unCodigo));
            // Two warehouse rows rather than four show that the old rows are not kept beside the
            // new ones.
            Assert.Equal(2, Apoyo.Filas("ALMACENES", "ALMACEN", unCodigo).Count);

            // The item is still in SAP; the delete run removes only the external rows, and it does
            // so from all four tables.
            Assert.True(Apoyo.DesdeSap("oItems", "ART-SAP-DEL", "ItemCode", unCodigo));
            foreach (string unaTabla in new[] { "ARTICULOS", "PRECIOS", "ALMACENES", "CONTEOS" })
            {
                Assert.Empty(Apoyo.Filas(unaTabla, "CODIGO", unCodigo));
            }
            Assert.Contains("ART-SAP-DEL\tARTSAP-1\tDelete\tDESDESAP\tTrue", Apoyo.UltimoLog());
        }

        [Fact]
        public void DesdeSapUnaTablaDeUsuarioYUnSocioConSuEnumeracion()
        {
            string unCodigo = "DM-" + Apoyo.Corrida;
            ControladorIntegracion.ConectarCompania();
            // A user table row is written straight into SAP, with its user field set through
            // UserFields.Fields. It is exported under the object name MARCAS rather than a
            // BoObjectTypes name.
            UserTable unaTabla = ConexionVO.Compania.UserTables.Item("MARCAS");
            unaTabla.Code = unCodigo;
            unaTabla.Name = "Acme";
            unaTabla.UserFields.Fields.Item("U_Pais").Value = "PE";
            Assert.Equal(0, unaTabla.Add());
            Assert.True(Apoyo.DesdeSap("MARCAS", "MAR-SAP-ADD", "Code", unCodigo));
            Assert.Equal(new[] { "PE" }, Apoyo.Filas("MARCAS", "PAIS", unCodigo));

            BusinessPartners unSocio = (BusinessPartners)Apoyo.ObjetoSap(BoObjectTypes.oBusinessPartners);
            unSocio.CardCode = unCodigo;
            // cLid is the character L, code 76, and SBObob turns 76 back into the valid value L,
            // the one row expected in TIPO.
            unSocio.CardType = BoCardTypes.cLid;
            // The contact is set on the line the collection starts with, without Add, and comes
            // out as one row.
            unSocio.ContactEmployees.Name = "Ana";
            unSocio.Addresses.AddressName = "Principal";
            Assert.Equal(0, unSocio.Add());
            Assert.True(Apoyo.DesdeSap("oBusinessPartners", "SOC-SAP-ADD", "CardCode", unCodigo));
            Assert.Equal(new[] { "L" }, Apoyo.Filas("SOCIOS", "TIPO", unCodigo));
            Assert.Equal(new[] { "Ana" }, Apoyo.Filas("CONTACTOS", "NOMBRE", unCodigo));
        }

        [Fact]
        public void DesdeSapElEcoDeUnaEscrituraEnSapSeOmiteUnaVez()
        {
            string unCodigo = "DE-" + Apoyo.Corrida;
            Assert.Equal("true", Controlador.Sincronizar(Apoyo.Articulo("ART-ADD", unCodigo, "Clavo", "01"))["Resultado"]);
            // The add just made into SAP counts as its own echo. The first DESDESAP call for the
            // key returns false and writes nothing; once the echo is used up, the second call
            // exports the item.
            Assert.False(Apoyo.DesdeSap("oItems", "ART-SAP-ADD", "ItemCode", unCodigo));
            Assert.Empty(Apoyo.Filas("ARTICULOS", "NOMBRE", unCodigo));
            Assert.True(Apoyo.DesdeSap("oItems", "ART-SAP-ADD", "ItemCode", unCodigo));
            Assert.Equal(new[] { "Clavo" }, Apoyo.Filas("ARTICULOS", "NOMBRE", unCodigo));
        }

        [Fact]
        public void DesdeSapLasFallasSeRegistranYNoDejanFilas()
        {
            string unCodigo = "DF-" + Apoyo.Corrida;
            ArticuloEnSap(unCodigo);
            // A key that maps to no column rolls the whole insert back
            Exception unError = Assert.ThrowsAny<Exception>(() => Apoyo.DesdeSap("oItems", "ART-SAP-ADD", "Otra", unCodigo));
            Assert.Contains("La llave primaria Otra", unError.Message);
            Assert.Empty(Apoyo.Filas("ARTICULOS", "CODIGO", unCodigo));
            Assert.Contains("ART-SAP-ADD\tARTSAP-1\tAdd\tDESDESAP\tFalse\tOtra=" + unCodigo, Apoyo.UltimoLog());

            // A key that arrives under its other configured name is the item's own
            Assert.True(Apoyo.DesdeSap("oItems", "ART-SAP-ADD", "Articulo", unCodigo));
            Assert.Equal(new[] { "01", "02" }, Apoyo.Filas("ALMACENES", "ALMACEN", unCodigo));

            // An update whose insert fails (a name too long for its column) keeps the old rows
            Items unArticulo = (Items)Apoyo.ObjetoSap(BoObjectTypes.oItems);
            unArticulo.GetByKey(unCodigo);
            unArticulo.ItemName = new string('x', 101);
            // The stub accepts the 101-character name, so only the export fails.
            unArticulo.Update();
            // After the failed update the rows read are the ones from before it: the name is still
            // Sin nombre and both cycle counts are there.
            Assert.ThrowsAny<Exception>(() => Apoyo.DesdeSap("oItems", "ART-SAP-UPD", "ItemCode", unCodigo));
            Assert.Equal(new[] { "Sin nombre" }, Apoyo.Filas("ARTICULOS", "NOMBRE", unCodigo));
            Assert.Equal(new[] { "C01", "C02" }, Apoyo.Filas("CONTEOS", "CICLO", unCodigo));

            // A key whose marker path leaves the Validacion folder is refused
            unError = Assert.ThrowsAny<Exception>(() => Apoyo.DesdeSap("oItems", "ART-SAP-ADD", "ItemCode", @"\..\..\" + unCodigo));
            // The refusal comes as an exception whose message says the key is not valid, and it is
            // logged as a failed DESDESAP run.
            Assert.Contains("no es válida", unError.Message);
            Assert.Contains("\tDESDESAP\tFalse\t", Apoyo.UltimoLog());
        }

        [Fact]
        public void CancelarYActualizarCampoUsuarioDelWrapper()
        {
            string unCodigo = "WC-" + Apoyo.Corrida;
            Controlador.Sincronizar(Apoyo.Articulo("ART-ADD", unCodigo, "Perno", "01"));
            ControladorIntegracion.ConectarCompania();
            oItems unWrapper = new oItems();
            // Cancelling before anything is loaded throws, with a message that matches the text
            // the stub records when no record is loaded.
            Exception unError = Assert.ThrowsAny<Exception>(() => unWrapper.Cancelar());
            Assert.Contains("no se ha cargado", unError.Message);

            Assert.True(unWrapper.GetByKey(unCodigo));
            unWrapper.Items.ItemName = "Cambiado";
            // The stub's Cancel reloads the stored record, so the unsaved name change is dropped
            // and Perno comes back.
            unWrapper.Cancelar();
            Assert.Equal("Perno", unWrapper.Items.ItemName);

            ObjetoVO unObjeto = new ObjetoVO();
            unObjeto.TipoObjeto.TipoObjeto = "Items";
            // The tree's one child names the object type Items. After Actualizar stores the item,
            // U_Fuente holds Replica_ in place of the Pruebas that the change wrote.
            unWrapper.ActualizarCampoUsuario(NodeTree<ObjetoVO>.NewTree().AddChild(unObjeto));
            unWrapper.Actualizar();
            Items unArticulo = (Items)Apoyo.ObjetoSap(BoObjectTypes.oItems);
            unArticulo.GetByKey(unCodigo);
            Assert.Equal("Replica_", unArticulo.UserFields.Fields.Item("U_Fuente").Value);
        }

        [Fact]
        public void UnWrapperQueFaltaSeGeneraYDaLosMismosResultados()
        {
            // A fresh temp path ending in a slash, since the file checks below append
            // SAPB1/oItems.cs to it directly.
            string unaCarpeta = Path.Combine(Path.GetTempPath(), "Librerias-" + Apoyo.Corrida) + "/";
            XmlDocument unaConfiguracion = new XmlDocument();
            // The running configuration is copied with only LibreriasObjetos pointed at the empty
            // temp folder. The new domain reads this copy, so it has to write its wrapper there.
            unaConfiguracion.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            ((XmlElement)unaConfiguracion.SelectSingleNode("//add[@key='LibreriasObjetos']")).SetAttribute("value", unaCarpeta);
            AppDomainSetup unaPreparacion = new AppDomainSetup();
            unaPreparacion.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            unaPreparacion.ConfigurationFile = Path.Combine(Path.GetTempPath(), "Generado-" + Apoyo.Corrida + ".config");
            unaConfiguracion.Save(unaPreparacion.ConfigurationFile);
            AppDomain unDominio = AppDomain.CreateDomain("Generado", null, unaPreparacion);
            // ConWrapperGenerado is static, so DoCallBack can run it in the other domain without
            // marshalling an instance; it returns its result through that domain's data under
            // Resultado.
            unDominio.DoCallBack(ConWrapperGenerado);
            string unResultado = (string)unDominio.GetData("Resultado");
            // The domain is unloaded before the folder is deleted, because a domain that loaded
            // oItems.dll keeps the file in use while it lives.
            AppDomain.Unload(unDominio);

            Assert.True(File.Exists(unaCarpeta + "SAPB1/oItems.cs"));
            Assert.True(File.Exists(unaCarpeta + "SAPB1/oItems.dll"));
            // The same scenario runs again in this domain, with its own configuration, and must
            // give the same result string.
            ConWrapperGenerado();
            Assert.Equal((string)AppDomain.CurrentDomain.GetData("Resultado"), unResultado);
            Directory.Delete(unaCarpeta, true);
            File.Delete(unaPreparacion.ConfigurationFile);
        }

        /// <summary>User fields, an item added and read back from SAP into the external database.</summary>
        private static void ConWrapperGenerado()
        {
            // The domain name's length goes into the code, so runs in domains whose names differ
            // in length add different items.
            string unCodigo = "WG-" + AppDomain.CurrentDomain.FriendlyName.Length + Apoyo.Corrida;
            ControladorIntegracion.ConectarCompania();
            string unResultado = string.Join(",", Controlador.ObtenerCamposUsuario("oItems", "Items").Select(c => c.Nombre))
                + " " + Controlador.Sincronizar(Apoyo.Articulo("ART-ADD", unCodigo, "Tornillo", "01", "02"))["Resultado"];
            Items unArticulo = (Items)Apoyo.ObjetoSap(BoObjectTypes.oItems);
            unArticulo.GetByKey(unCodigo);
            // This first DESDESAP call meets the echo of the add above and returns false, as the
            // echo test shows, so only the second call's result is kept.
            Apoyo.DesdeSap("oItems", "ART-SAP-UPD", "ItemCode", unCodigo);
            // With the other tests passing, the string begins U_Fuente,U_Peso true True 01,02
            // 01,02: the Sincronizar string, the bool, the SAP lines and the external rows. The
            // count of cycle count rows follows.
            unResultado += " " + Apoyo.DesdeSap("oItems", "ART-SAP-UPD", "ItemCode", unCodigo) + " " + string.Join(",", Almacenes(unArticulo))
                + " " + string.Join(",", Apoyo.Filas("ALMACENES", "ALMACEN", unCodigo)) + " " + string.Join(",", Apoyo.Filas("CONTEOS", "CICLO", unCodigo).Count);
            AppDomain.CurrentDomain.SetData("Resultado", unResultado);
        }
    }
}
