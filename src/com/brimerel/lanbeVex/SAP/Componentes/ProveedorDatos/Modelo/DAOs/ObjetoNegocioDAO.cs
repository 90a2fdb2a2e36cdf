/*
 * Moves business objects between SAP Business One and an external ODBC database in two directions.
 * Going out ("DESDESAP"), the first Sincronizar builds the object tree of a sync definition and
 * reads the current values from SAP. SAP user tables are read through the DI API UserTable; other
 * objects go through generated classes that are loaded and invoked by reflection. It then writes
 * INSERT or DELETE statements over ODBC inside one transaction. Coming in ("HACIASAP"), the
 * DataSet overload reads keys and values from named DataTables, then adds, updates or removes the
 * object in SAP and returns a Hashtable with the result and key. The two directions share
 * ConexionVO.Compania and the validation files under the "LibreriasObjetos" setting, which stop a
 * change just written into SAP from being sent straight back out; both record every run through
 * ControladorIntegracion.AlmacenarLog.
 */
using System;
using System.Data.Odbc;
using SAPbobsCOM;
using com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs;
using com.brimerel.lanbeVex.SAP.Componentes.GeneradorCodigo.Modelo.VOs;
using ControladorGenerador = com.brimerel.lanbeVex.SAP.Componentes.GeneradorCodigo.Modelo.Controlador.Controlador;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Reflection;
using System.Collections;
using Common;
using System.Collections.Generic;
using System.Data;
using ControladorIntegracion = com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.Controlador.Controlador;
using System.Configuration;
using System.IO;
namespace com.brimerel.lanbeVex.SAP.Componentes.ProveedorDatos.Modelo.DAOs {
    /// <summary>
    /// Every member is static, so the only shared state is what the methods reach through
    /// ConexionVO.Compania, the application settings and the validation directory.
    /// </summary>
    class ObjetoNegocioDAO {
        #region Propiedades

        static Database basededatos;

        static Database BaseDeDatos {
            get { return ObjetoNegocioDAO.basededatos; }
            set { ObjetoNegocioDAO.basededatos = value; }
        }
        #endregion

        #region Metodos

        /// <summary>
        /// Loads the class named unaClase through CargarClase, which generates and compiles it
        /// first if the generator cannot find it. It builds an instance with the parameterless
        /// constructor and calls that instance's ObtenerCamposUsuario with unObjeto, late bound.
        /// The cast expects a List&lt;TipoPropiedadVO&gt; back.
        /// </summary>
        internal static List<TipoPropiedadVO> ObtenerCamposUsuario(string unaClase, string unObjeto) {
            List<TipoPropiedadVO> lista;
            Type clase = CargarClase(unaClase);
            try {
                object obj = Activator.CreateInstance(clase);
                object[] parametros = { unObjeto };
                lista = (List<TipoPropiedadVO>)clase.InvokeMember("ObtenerCamposUsuario", BindingFlags.InvokeMethod, null, obj, parametros);
            }
            catch (Exception ex) {
                throw ex;
            }
            return lista;
        }

        /// <summary>
        /// Returns false without touching the external database or writing a log when the change
        /// was itself produced by an inbound sync. Returns true after a successful delete, update
        /// or add plus a success log. Any exception is logged as a failure and thrown again to the
        /// caller.
        /// </summary>
        internal static bool Sincronizar(SincronizacionVO unaSincronizacion, Dictionary<string, object> unasPropiedades) {
            LogVO unLog;
            ObjetoVO unObjeto = new ObjetoVO();
            ITree<ObjetoVO> unArbolObjetos;
            try {
                // The tree's root holds no object; its single Child is the level-0 object, and
                // deeper objects hang below it, as ObtenerArbolObjetos builds it.
                unArbolObjetos = ObtenerArbolObjetos(unaSincronizacion);
                unObjeto = unArbolObjetos.Root.Child.Data;
                // In this direction ArchivoValidacion deletes the validation file for this object
                // and these key values if it exists and then reports true. That file exists only
                // when the inbound direction has just written the same object, so the echo is
                // consumed here and skipped.
                if (ArchivoValidacion(unObjeto.Nombre, unasPropiedades, "DESDESAP")) {
                    return false;
                }
                // A delete needs only the key values, so no property values are read from SAP on
                // this path.
                if (unObjeto.Borrar) {
                    Borrar(unaSincronizacion, unObjeto, unasPropiedades, unArbolObjetos);
                }
                else {
                    // Fills each property's Valor from SAP and, for non-user-table objects, adds
                    // the line objects to the tree before any SQL is built from it.
                    ObtenerValoresPropiedades(unArbolObjetos, unasPropiedades);
                    if (unObjeto.Actualizar) {
                        // An update is carried out as delete then insert on the external side,
                        // both in one transaction, so a failure inside Adicionar leaves the
                        // rows as they were.
                        OdbcConnection unaConexion = new OdbcConnection(unaSincronizacion.FuenteDatos.CadenaConexion);
                        // The connection opened here reaches Borrar and Adicionar only through the
                        // transaction, so neither of them opens, commits or closes it; committing,
                        // rolling back and closing all happen in this block.
                        unaConexion.Open();
                        OdbcTransaction unaTransaccion = unaConexion.BeginTransaction();
                        try {
                            // The old rows go first, children before the root, and the new ones
                            // follow with the same key values, so the external rows end up
                            // matching the current SAP values.
                            Borrar(unaSincronizacion, unObjeto, unasPropiedades, unArbolObjetos, unaTransaccion);
                            Adicionar(unaSincronizacion, unObjeto, unasPropiedades, unArbolObjetos, unaTransaccion);
                            unaTransaccion.Commit();
                        }
                        catch (Exception ex) {
                            unaTransaccion.Rollback();
                            throw ex;
                        }
                        finally {
                            unaConexion.Close();
                        }
                    }
                    else if (unObjeto.Adicionar) {
                        // A plain add passes no transaction, so Adicionar opens, commits and
                        // closes its own connection.
                        Adicionar(unaSincronizacion, unObjeto, unasPropiedades, unArbolObjetos);
                    }
                }
                // The operation label follows the same precedence as the branches above: Borrar
                // first, then Actualizar, otherwise "Add", which is also the label when none of
                // the three flags is set.
                unLog = new LogVO();
                unLog.Fechainicial = System.DateTime.Now.ToString();
                unLog.Fechafinal = unLog.Fechainicial;
                unLog.Llaves = unasPropiedades;
                unLog.Objeto = unObjeto.Codigo;
                if (unObjeto.Borrar) {
                    unLog.Operacion = "Delete";
                }
                else if (unObjeto.Actualizar) {
                    unLog.Operacion = "Update";
                }
                else{
                    unLog.Operacion = "Add";
                }     
                unLog.Resultado = true;
                unLog.Sentido = "DESDESAP";
                unLog.Sincronizacion = unaSincronizacion.Codigo;
                unLog.Comentario = "Operación Exitosa";
                ControladorIntegracion.AlmacenarLog(unLog);
                return true;
            }
            catch (Exception ex) {
                // If the failure came before the tree was built, unObjeto is still the empty
                // ObjetoVO created at the start, so the log carries whatever Codigo and flags a
                // new ObjetoVO holds.
                unLog = new LogVO();
                unLog.Comentario = ex.Message;
                unLog.Fechainicial = System.DateTime.Now.ToString();
                unLog.Fechafinal = unLog.Fechainicial;
                unLog.Llaves = unasPropiedades;
                unLog.Objeto = unObjeto.Codigo;
                if (unObjeto.Borrar) {
                    unLog.Operacion = "Delete";
                }
                else if (unObjeto.Actualizar) {
                    unLog.Operacion = "Update";
                }
                else {
                    unLog.Operacion = "Add";
                }
                unLog.Resultado = false;
                unLog.Sentido = "DESDESAP";
                unLog.Sincronizacion = unaSincronizacion.Codigo;
                ControladorIntegracion.AlmacenarLog(unLog);
                // The failure is logged before it is thrown again, so the caller gets the
                // exception and the log already holds the reason.
                throw ex;
            }
        }

        /// <summary>
        /// Inserts the root row and its children in one transaction; with unaTransaccion, the
        /// transaction of an update, they are inserted in it and the update ends it.
        /// </summary>
        private static void Adicionar(SincronizacionVO unaSincronizacion, ObjetoVO unObjeto, Dictionary<string, object> unasPropiedades, ITree<ObjetoVO> unArbolObjetos, OdbcTransaction unaTransaccion = null) {
            // The connection belongs to this method only when no transaction is given. Every open,
            // commit, rollback, close and dispose below checks unaTransaccion for that reason.
            OdbcConnection unaConexion = unaTransaccion != null ? unaTransaccion.Connection : new OdbcConnection(unaSincronizacion.FuenteDatos.CadenaConexion);
            OdbcCommand unComando;
            string unaCadena;
            string unaCadenaColumnas;
            string unaCadenaValores;
            List<object> unosParametros;
            List<object> unosValoresLlave;
            PropiedadVO unaPropiedad, unValorAsociado, unaPropiedadAsociada; 
            try {
                if (unaTransaccion == null) unaConexion.Open();
                OdbcTransaction transaccion = unaTransaccion ?? unaConexion.BeginTransaction();
                try {
                    unaCadenaColumnas = "";
                    unaCadenaValores = "";
                    unaCadena = "";
                    unosParametros = new List<object>();
                    unosValoresLlave = new List<object>();
                    unaCadena += "INSERT INTO " + unObjeto.ObjetoCorrespondiente.Nombre;
                    // With empty prefixes this yields " (col1, col2, OrigenDatos) VALUES(?, ?,
                    // 'SAPB1')" for the root's own properties, and it appends their values to
                    // unosParametros in the same order.
                    unaCadena += ObtenerCadenaAdicionar(unObjeto.Propiedades, "", "", unosParametros);
                    // For objects other than "oContacts", each incoming key is turned into a
                    // column and a value that every child insert will start with. They are built
                    // after the root statement and so are not part of the root row.
                    if (!unObjeto.Nombre.Equals("oContacts")) {
                        foreach (KeyValuePair<string, object> item in unasPropiedades) {
                            unaPropiedad = new PropiedadVO();
                            unaPropiedad.Nombre = item.Key;
                            // ObtenerValorAsociado may map the key name to another property name.
                            // Only a non-empty name that differs from the key is used for the
                            // lookup; otherwise the key itself is looked up.
                            unValorAsociado = ControladorIntegracion.ObtenerValorAsociado(unaPropiedad);
                            if (unValorAsociado.Nombre.Length > 0 && !unValorAsociado.Nombre.Equals(unaPropiedad.Nombre)) {
                                unaPropiedadAsociada = ObtenerPropiedadAsociada(unObjeto, unValorAsociado.Nombre);
                            }
                            else {
                                unaPropiedadAsociada = ObtenerPropiedadAsociada(unObjeto, item.Key);
                            }
                            if (unaPropiedadAsociada != null) {
                                // Example: key "CardCode" whose property maps to column "COD" with
                                // value "C1" gives unaCadenaColumnas "COD, ", unaCadenaValores "?,
                                // " and unosValoresLlave ["C1"]. A child insert then reads "INSERT
                                // INTO T (COD, col, OrigenDatos) VALUES(?, ?, 'SAPB1')".
                                unaCadenaColumnas += unaPropiedadAsociada.Nombre + ", ";
                                unaCadenaValores += "?, ";
                                unosValoresLlave.Add(item.Value);
                            }
                            else {
                                // A key with no matching property stops the whole insert; the
                                // catch below rolls back an owned transaction before the exception
                                // leaves.
                                throw new Exception("La llave primaria " + item.Key + " para el objeto " + unObjeto.Nombre + " no esta asociada");
                            }
                        }
                    }
                    unComando = new OdbcCommand(unaCadena, unaConexion, transaccion);
                    // ODBC binds "?" markers by position, so the parameters must be added in the
                    // same order their columns were written into the statement.
                    AgregarParametros(unComando, unosParametros);
                    unComando.ExecuteNonQuery();
                    // Children are inserted after the root, inside the same transaction, each one
                    // prefixed with the root's key columns and values.
                    foreach (INode<ObjetoVO> nodo in unArbolObjetos.Root.Child.DirectChildren.Nodes) {
                        Adicionar(nodo, unaConexion, unComando, unaCadenaColumnas, unaCadenaValores, unosValoresLlave, transaccion);
                    }
                    // Only an owned transaction is committed here; a caller's transaction is left
                    // open for that caller to finish.
                    if (unaTransaccion == null) transaccion.Commit();
                }
                catch (System.Exception ex) {
                    if (unaTransaccion == null) transaccion.Rollback();
                    throw ex;
                }
                finally {
                    if (unaTransaccion == null) unaConexion.Close();
                }
            }
            finally {
                if (unaTransaccion == null && unaConexion is IDisposable) unaConexion.Dispose();
            }
        }

        /// <summary>
        /// Deletes the external rows for the keys in one transaction, children before the root, so
        /// rows that refer to the root are removed first; with unaTransaccion, the transaction of
        /// an update, they are deleted in it and the update ends it.
        /// </summary>
        private static void Borrar(SincronizacionVO unaSincronizacion, ObjetoVO unObjeto, Dictionary<string, object> unasPropiedades, ITree<ObjetoVO> unArbolObjetos, OdbcTransaction unaTransaccion = null) {
            // The connection and transaction follow the same ownership rule as in Adicionar: this
            // method opens, commits, rolls back and closes only when no transaction is passed in.
            OdbcConnection unaConexion = unaTransaccion != null ? unaTransaccion.Connection : new OdbcConnection(unaSincronizacion.FuenteDatos.CadenaConexion);
            OdbcCommand unComando;
            string unaCadena;
            string unaCadenaWhere;
            List<object> unosValoresLlave;
            PropiedadVO unaPropiedad, unValorAsociado, unaPropiedadAsociada;
            try {
                if (unaTransaccion == null) unaConexion.Open();
                OdbcTransaction transaccion = unaTransaccion ?? unaConexion.BeginTransaction();
                try {
                    unaCadenaWhere = "";
                    unaCadena = "";
                    unosValoresLlave = new List<object>();
                    unaCadena += "DELETE FROM " + unObjeto.ObjetoCorrespondiente.Nombre + " WHERE ";
                    foreach (KeyValuePair<string, object> item in unasPropiedades) {
                        unaPropiedad = new PropiedadVO();
                        unaPropiedad.Nombre = item.Key;
                        unValorAsociado = ControladorIntegracion.ObtenerValorAsociado(unaPropiedad);
                        if (unValorAsociado.Nombre.Length > 0 && !unValorAsociado.Nombre.Equals(unaPropiedad.Nombre)) {
                            unaPropiedadAsociada = ObtenerPropiedadAsociada(unObjeto, unValorAsociado.Nombre);
                        }
                        else {
                            unaPropiedadAsociada = ObtenerPropiedadAsociada(unObjeto, item.Key);
                        }
                        if (unaPropiedadAsociada != null) {
                            // Each key adds "column=? AND ", and its value is added in the same
                            // order so the markers and parameters line up.
                            unaCadenaWhere += unaPropiedadAsociada.Nombre + "=? AND ";
                            unosValoresLlave.Add(item.Value);
                        }
                        else {
                            throw new Exception("La propiedad " + unaPropiedad.Nombre + " no esta asociada y es la llave primaria");
                        }
                    }
                    // Cuts the trailing " AND ", which is 5 characters: "CA=? AND CB=? AND "
                    // becomes "CA=? AND CB=?". With no keys the string is empty, Remove gets a
                    // negative index and throws, and the transaction is rolled back.
                    unaCadenaWhere = unaCadenaWhere.Remove(unaCadenaWhere.Length - 5);                    
                    unComando = new OdbcCommand(unaCadena + unaCadenaWhere, unaConexion, transaccion);
                    AgregarParametros(unComando, unosValoresLlave);
                    // Child tables are cleared with the same WHERE text, so they must carry the
                    // same key column names as the root table.
                    foreach (INode<ObjetoVO> nodo in unArbolObjetos.Root.Child.DirectChildren.Nodes) {
                        Borrar(nodo, unaConexion, unComando, unaCadenaWhere, unosValoresLlave, transaccion);
                    }
                    // The root row is deleted last, after every child table has been cleared.
                    unComando.ExecuteNonQuery();
                    if (unaTransaccion == null) transaccion.Commit();
                }
                catch (System.Exception ex) {
                    if (unaTransaccion == null) transaccion.Rollback();
                    throw ex;
                }
                finally {
                    if (unaTransaccion == null) unaConexion.Close();
                }
            }
            finally {
                if (unaTransaccion == null && unaConexion is IDisposable) unaConexion.Dispose();
            }
        }

        /// <summary>
        /// Inserts one child object and then its descendants. Template nodes, which
        /// ObtenerValoresPropiedades marks when it copies them into line nodes, write nothing
        /// themselves but still pass the call on to their children.
        /// </summary>
        private static void Adicionar(INode<ObjetoVO> unNodoObjeto, OdbcConnection unaConexion, OdbcCommand unComando, string unaCadenaColumnas, string unaCadenaValores, List<object> unosValoresLlave, OdbcTransaction unaTransaccion) {
            ObjetoVO unObjeto = unNodoObjeto.Data;
            string unaCadena;
            if (!unObjeto.EsPlantilla) {
                // A new list per insert keeps each statement's parameters independent: the key
                // values first, then this object's property values, which ObtenerCadenaAdicionar
                // appends.
                List<object> unosParametros = new List<object>(unosValoresLlave);
                unaCadena = "";
                unaCadena += "INSERT INTO " + unObjeto.ObjetoCorrespondiente.Nombre;
                unaCadena += ObtenerCadenaAdicionar(unObjeto.Propiedades, unaCadenaColumnas, unaCadenaValores, unosParametros);
                unComando = new OdbcCommand(unaCadena, unaConexion, unaTransaccion);
                AgregarParametros(unComando, unosParametros);
                unComando.ExecuteNonQuery();
            }
            // Grandchildren receive the same root key prefix, not the columns of their own parent.
            foreach (INode<ObjetoVO> nodo in unNodoObjeto.DirectChildren.Nodes) {
                Adicionar(nodo, unaConexion, unComando, unaCadenaColumnas, unaCadenaValores, unosValoresLlave, unaTransaccion);
            }
        }

        /// <summary>
        /// Every value is bound as a string named "?". Convert.ToString turns a null object into an
        /// empty string, so a null value is sent as "".
        /// </summary>
        private static void AgregarParametros(OdbcCommand unComando, List<object> unosParametros) {
            foreach (object valor in unosParametros) {
                unComando.Parameters.AddWithValue("?", System.Convert.ToString(valor));
            }
        }

        /// <summary>
        /// Builds " (prefixCols, cols, OrigenDatos) VALUES(prefixVals, ?, ..., 'SAPB1')" and
        /// appends one parameter per property to unosParametros, keeping markers and values in
        /// step. The fixed OrigenDatos column closes both lists, so their trailing ", " never needs
        /// trimming.
        /// </summary>
        private static string ObtenerCadenaAdicionar(Dictionary<string, PropiedadVO> unasPropiedades, string unaCadenaColumnas, string unaCadenaValores, List<object> unosParametros) {
            string unaCadenaInsert;
            string unaCadenaValor;
            DateTime fechaTemp;
            bool error = false;
            // The bridge object comes from ConexionVO.Compania, so the SAP company must already be
            // connected when this runs.
            SBObob SBO_BO = (SBObob)ConexionVO.Compania.GetBusinessObject(BoObjectTypes.BoBridge);
            unaCadenaInsert = " (" + unaCadenaColumnas;
            unaCadenaValor = " VALUES(" + unaCadenaValores;
            foreach (PropiedadVO item in unasPropiedades.Values) {
                error = false;
                unaCadenaInsert += item.PropiedadAsociada.Nombre + ", ";
                try {
                    // A required property with an empty value takes its default. With no default,
                    // the error flag is set so that the catch below throws again and does not fall
                    // back to the raw value.
                    if (item.Obligatorio.Equals("True")) {
                        if (item.Valor.ToString().Length <= 0) {
                            if (item.ValorDefecto.Length <= 0) {
                                error = true;
                                throw new Exception("El valor para la propiedad " + item.Nombre + " es de carácter obligatorio y no existe ningún valor");
                            }
                            // The default is written into the PropiedadVO itself, so it stays on
                            // the object after this statement is built.
                            item.Valor = item.ValorDefecto;
                        }
                    }
                    // First tries to treat the value as an integer enum value of type Tipo.Nombre
                    // and turn it into its SAP valid value. When Convert.ToInt32 or the conversion
                    // throws, the catch below binds the value itself.
                    unosParametros.Add(SBO_BO.ConvertEnumValueToValidValue(item.Tipo.Nombre, System.Convert.ToInt32(item.Valor)));
                    unaCadenaValor += "?, ";
                } catch {
                    if (error) {
                        throw new Exception("El valor para la propiedad " + item.Nombre + " es de carácter obligatorio y no existe ningún valor");
                    }
                    if (item.Tipo.Nombre.ToLower().Equals("datetime")) {
                        // A datetime value is parsed with the current culture and rebound as
                        // "yyyy-MM-dd" text. A value that cannot be parsed throws out of this
                        // method.
                        fechaTemp = System.DateTime.Parse(item.Valor.ToString());
                        item.Valor = fechaTemp.ToString("yyyy-MM-dd");

                    }
                    unosParametros.Add(item.Valor);
                    // Both the try path and the catch path add exactly one "?, ", so the number of
                    // markers always equals the number of properties.
                    unaCadenaValor += "?, ";
                }
            }
            unaCadenaInsert += "OrigenDatos";
            unaCadenaValor += "'SAPB1'";
            return unaCadenaInsert + ")" + unaCadenaValor + ")";
        }

        /// <summary>
        /// Deletes depth first, so every descendant's rows are removed before this object's own
        /// rows. Each statement uses the root's WHERE text and key values.
        /// </summary>
        private static void Borrar(INode<ObjetoVO> unNodoObjeto, OdbcConnection unaConexion, OdbcCommand unComando, string unaCadenaWhere, List<object> unosValoresLlave, OdbcTransaction unaTransaccion) {
            ObjetoVO unObjeto = unNodoObjeto.Data;
            string unaCadena;
            foreach (INode<ObjetoVO> nodo in unNodoObjeto.DirectChildren.Nodes) {
                Borrar(nodo, unaConexion, unComando, unaCadenaWhere, unosValoresLlave, unaTransaccion);
            }
            // Template nodes have no table rows of their own and only pass the call on to their
            // children.
            if (!unObjeto.EsPlantilla) {
                unaCadena = "";
                unaCadena += "DELETE FROM " + unObjeto.ObjetoCorrespondiente.Nombre + " WHERE ";
                unaCadena += unaCadenaWhere;
                unComando = new OdbcCommand(unaCadena, unaConexion, unaTransaccion);
                AgregarParametros(unComando, unosValoresLlave);
                unComando.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads the current SAP values of the level-0 object into its properties. User tables, of
        /// type Maestro, go through the DI API UserTable; other objects use the generated class,
        /// which also returns the line objects to add to the tree.
        /// </summary>
        private static void ObtenerValoresPropiedades(ITree<ObjetoVO> unArbolObjetos, Dictionary<string, object> unasPropiedades) {
            ObjetoVO unObjeto = unArbolObjetos.Root.Child.Data;
            if (unObjeto.TipoObjeto.Nombre.Equals(TipoObjetoVO.TiposObjetos.Maestro.ToString())) {
                ControladorIntegracion.ConectarCompania();
                UserTable unaTablaUsuario = ((ConexionVO.Compania).UserTables).Item(unObjeto.Nombre);
                foreach (Object valor in unasPropiedades.Values) {
                    // Each key value calls GetByKey in turn, so with several keys the record that
                    // stays loaded is the one from the last call.
                    unaTablaUsuario.GetByKey(valor.ToString());
                }
                foreach (PropiedadVO item in unObjeto.Propiedades.Values) {
                    if (item.Nombre.Equals("Code")) {
                        // "Code" and "Name" are the user table's built-in columns; every other
                        // property name is read as a user field of the same name.
                        item.Valor = unaTablaUsuario.Code;
                    }
                    else if (item.Nombre.Equals("Name")) {
                        item.Valor = unaTablaUsuario.Name;
                    }
                    else {
                        item.Valor = unaTablaUsuario.UserFields.Fields.Item(item.Nombre).Value;
                    }
                }
            }
            else {
                Type clase = CargarClase(unArbolObjetos.Root.Child.Data.Nombre);
                try {
                    List<ObjetoVO> lista = new List<ObjetoVO>();
                    object obj = Activator.CreateInstance(clase);
                    object[] parametrosPrimerMetodo = new object[unasPropiedades.Count];
                    object[] parametros = { unArbolObjetos.Root.Child, lista };
                    int indice = 0;
                    foreach (object item in unasPropiedades.Values) {
                        parametrosPrimerMetodo[indice++] = item;
                    }                    
                    // The key values are passed as positional arguments in the dictionary's
                    // enumeration order, so that order must match the parameters of the generated
                    // GetByKey.
                    clase.InvokeMember("GetByKey", BindingFlags.InvokeMethod, null, obj, parametrosPrimerMetodo);
                    // GetPropiedades receives the level-0 node and an empty list. It is expected
                    // to fill the node's properties and place the line objects in the list.
                    clase.InvokeMember("GetPropiedades", BindingFlags.InvokeMethod, null, obj, parametros);
                    // The list is walked from its end, so the objects are attached in reverse of
                    // the order GetPropiedades produced them.
                    for (int i = lista.Count - 1; i >= 0; i--) {
                        ObjetoVO item = lista[i];
                        // If no tree node has a Padre equal to item.Padre, the lookup returns null
                        // and AddChild then throws.
                        INode<ObjetoVO> unNodoPadre = ObtenerNodoPadre(unArbolObjetos, item.Padre, item.Nombre);
                        unNodoPadre.AddChild(item);
                    }
                }
                catch (Exception ex) {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns the parent of the first node whose Padre equals unPadre, which is the node that
        /// such objects hang under. Example: an item whose Padre is "oOrders" finds a level-1 node
        /// with Padre "oOrders", and that node's Parent is the oOrders node, so the item becomes a
        /// sibling of it.
        /// </summary>
        private static INode<ObjetoVO> ObtenerNodoPadre(ITree<ObjetoVO> unArbolObjetos, string unPadre, string unNombre ) {
            foreach (INode<ObjetoVO> n in unArbolObjetos.Nodes) {
                if (n.Data.Padre.Equals(unPadre)) {
                    return n.Parent;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the compiled type "SAPB1.&lt;name&gt;", creating and compiling it first when the
        /// generator does not already have it.
        /// </summary>
        private static Type CargarClase(string unaClase) {

            ClaseVO unaClaseObjeto = new ClaseVO();

            // Defina los parametros por defecto
            unaClaseObjeto.EspacioNombres = "SAPB1";
            unaClaseObjeto.Nombre = unaClase;

            // Si la clase no existe, generela
            if (!ControladorGenerador.BuscarClase(unaClaseObjeto)) {
                // Adicione los using por defecto
                // De la libreria que maneja internamente SAP
                unaClaseObjeto.ColeccionUsing.Add("SAPbobsCOM");
                // Generales .Net
                unaClaseObjeto.ColeccionUsing.Add("Common");
                unaClaseObjeto.ColeccionUsing.Add("System.Collections.Generic");
                unaClaseObjeto.ColeccionUsing.Add("System.Reflection");
                // Presentacion para el manejo de un objeto por el componente de interacción con SAP
                unaClaseObjeto.ColeccionUsing.Add("com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs");
                unaClaseObjeto.ColeccionUsing.Add("com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.Controlador");

                // Adicione los campos basicos para todas las clases
                // Variable de Primer Nivel
                string unNombre = unaClaseObjeto.Nombre;
                CampoVO unCampo = new CampoVO(unNombre);
                // The class's only generated field is named after the class without its first
                // character, in lower case: "oItems" gives the field "items".
                unCampo.Nombre = unNombre.Substring(1).ToLower();
                
                // Adicionela a la clase
                unaClaseObjeto.Campos.Add(unCampo);
                ControladorGenerador.CrearClase(unaClaseObjeto);
            }
            // The setting is joined directly to "SAPB1\", so it must end with a path separator. A
            // type that is not in the assembly makes GetType return null, and the later
            // Activator.CreateInstance call fails.
            Assembly unAssembly = Assembly.LoadFrom(ConfigurationManager.AppSettings["LibreriasObjetos"] + unaClaseObjeto.EspacioNombres + "\\" + unaClaseObjeto.Nombre + ".dll");
            Type unTipo = unAssembly.GetType(unaClaseObjeto.EspacioNombres + "." + unaClaseObjeto.Nombre);
            return unTipo;
        }

        /// <summary>
        /// Property keys are expected to start with the property name followed by a space. The
        /// trailing space keeps "Code" from matching a key that starts with "CodeX". The first
        /// match in dictionary order wins, and null means no key matched.
        /// </summary>
        private static PropiedadVO ObtenerPropiedadAsociada(ObjetoVO unObjeto, string unaLlave) {
            foreach (string item in unObjeto.Propiedades.Keys) {
                if (item.StartsWith(unaLlave + " ")) {
                    return unObjeto.Propiedades[item].PropiedadAsociada;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the objects at level unNivel whose Padre is unNombre. Nivel is compared as text,
        /// so level 1 matches "1" only, not "01".
        /// </summary>
        private static List<ObjetoVO> ObtenerObjetosNivel(Dictionary<string, ObjetoVO> unosObjetos, int unNivel, string unNombre) {
            List<ObjetoVO> unaColeccion = new List<ObjetoVO>();
            foreach (ObjetoVO item in unosObjetos.Values) {
                if (item.Padre == null) {
                    // A null Padre is turned into "" on the shared object itself, which is how
                    // level-0 objects match the empty parent name passed for the root.
                    item.Padre = "";
                }
                if (item.Nivel.Equals(unNivel.ToString()) && item.Padre.Equals(unNombre)) {
                    unaColeccion.Add(item);
                }
            }
            return unaColeccion;
        }

        /// <summary>
        /// Applies an inbound change to SAP. It never throws: it returns a Hashtable whose
        /// "Resultado" is "true" or "false" and whose "LLaveObjeto" is the SAP key, or "" on
        /// failure.
        /// </summary>
        internal static Hashtable Sincronizar(DataSet unDataSetSincronizacion) {
            ObjetoVO unObjeto = new ObjetoVO();
            SincronizacionVO unaSincronizacion = new SincronizacionVO();
            DataTable unaTabla;
            string unaLlaveLocal;
            ITree<ObjetoVO> unArbolObjetos;
            Dictionary<string, object> unasLlaves = new Dictionary<string, object>();
            Hashtable unaRespuesta = new Hashtable();
            try {
                unaTabla = unDataSetSincronizacion.Tables[0];
                // Row 0, column 0 of the first table carries the local key that, together with the
                // table name, finds the matching SAP object.
                unaLlaveLocal = unaTabla.Rows[0].ItemArray.GetValue(0).ToString();
                unObjeto.Nombre = ControladorIntegracion.ObtenerObjetoCorrespondiente(unaTabla.TableName, unaLlaveLocal);
                // No matching object gives a plain "false" result without a log entry.
                if (unObjeto.Nombre.Length > 0) {
                    unaSincronizacion = ControladorIntegracion.CargarObjetosSincronizacionIniciada(unObjeto, unaLlaveLocal, "HACIASAP");
                    unArbolObjetos = ObtenerArbolObjetos(unaSincronizacion);
                    unObjeto = unArbolObjetos.Root.Child.Data;
                    for (int indice = 0; indice < unaTabla.Rows.Count; indice++) {
                        DataRow unaFila = unaTabla.Rows[indice];
                        // Each key row gives a name in column 2 and a value in column 3. Two rows
                        // with the same name make Add throw, and the run is then logged as a
                        // failure.
                        unasLlaves.Add(unaFila.ItemArray.GetValue(2).ToString(), unaFila.ItemArray.GetValue(3).ToString());
                    }
                    // Every SAP call below, including the bridge conversions while values are
                    // read, needs this connection; both exit paths disconnect it.
                    ControladorIntegracion.ConectarCompania();
                    if (unObjeto.Borrar) {
                        Borrar(unObjeto, unasLlaves);
                    }
                    else {
                        ObtenerValoresPropiedades(unArbolObjetos, unDataSetSincronizacion);
                        if (unObjeto.Actualizar) {
                            Actualizar(unArbolObjetos, unasLlaves);
                        }
                        else if (unObjeto.Adicionar) {
                            Adicionar(unArbolObjetos);
                        }
                    }
                    string unaLlavePrincipalNegocio = "";
                    DataRow unaFilaPrincipal = unaTabla.Rows[0];
                    if (unObjeto.Adicionar) {
                        (ConexionVO.Compania).GetNewObjectCode(out unaLlavePrincipalNegocio);
                        unasLlaves[unaFilaPrincipal.ItemArray.GetValue(2).ToString()] = unaLlavePrincipalNegocio;
                    }
                    else {
                        unaLlavePrincipalNegocio = unasLlaves[unaFilaPrincipal.ItemArray.GetValue(2).ToString()].ToString();
                    }
                    // Creates the validation file for this object and these key values. When SAP
                    // then reports the same change outward, the first Sincronizar finds the file,
                    // deletes it and skips the change.
                    ArchivoValidacion(unObjeto.Nombre, unasLlaves, "HACIASAP");                        
                    ControladorIntegracion.DesconectarCompania();
                    LogVO unLog = new LogVO();
                    unLog.Fechainicial = System.DateTime.Now.ToString();
                    unLog.Fechafinal = unLog.Fechainicial;
                    unLog.Llaves = unasLlaves;
                    unLog.Objeto = unObjeto.Codigo;
                    unLog.Comentario = "Operacion Exitosa";
                    if (unObjeto.Borrar) {
                        unLog.Operacion = "Delete";
                    }
                    else if (unObjeto.Actualizar) {
                        unLog.Operacion = "Update";
                    }
                    else {
                        unLog.Operacion = "Add";
                    }
                    unLog.Resultado = true;
                    unLog.Sentido = "HACIASAP";
                    unLog.Sincronizacion = unaSincronizacion.Codigo;
                    ControladorIntegracion.AlmacenarLog(unLog);                 
                    // Both Hashtable values are strings, "true" rather than a bool.
                    unaRespuesta.Add("Resultado", "true");
                    unaRespuesta.Add("LLaveObjeto", unaLlavePrincipalNegocio);
                    return unaRespuesta;
                }
                unaRespuesta.Add("Resultado", "false");
                unaRespuesta.Add("LLaveObjeto", "");
                return unaRespuesta;
            }
            catch (Exception ex) {
                LogVO unLog = new LogVO();
                // InvokeMember wraps exceptions from the generated classes in
                // TargetInvocationException, so the inner exception holds the SAP message worth
                // logging.
                if (ex.InnerException != null) {
                    unLog.Comentario = ex.InnerException.ToString();
                }
                else {
                    unLog.Comentario = ex.Message;
                }
                unLog.Fechainicial = System.DateTime.Now.ToString();
                unLog.Fechafinal = unLog.Fechainicial;
                unLog.Llaves = unasLlaves;
                unLog.Objeto = unObjeto.Codigo;
                if (unObjeto.Borrar) {
                    unLog.Operacion = "Delete";
                }
                else if (unObjeto.Actualizar) {
                    unLog.Operacion = "Update";
                }
                else {
                    unLog.Operacion = "Add";
                }
                unLog.Resultado = false;
                unLog.Sentido = "HACIASAP";
                unLog.Sincronizacion = unaSincronizacion.Codigo;
                ControladorIntegracion.AlmacenarLog(unLog);
                // The company is disconnected on failure as well, and the failure comes back as a
                // "false" result, not as an exception.
                ControladorIntegracion.DesconectarCompania();
                unaRespuesta.Add("Resultado", "false");
                unaRespuesta.Add("LLaveObjeto", "");
                return unaRespuesta;
            }
        }

        /// <summary>
        /// Loads the existing SAP object by its key values, copies the property values into it and
        /// saves it. User tables go through the DI API; other objects go through the generated
        /// class's GetByKey, SetPropiedades and Actualizar, in that order.
        /// </summary>
        private static void Actualizar(ITree<ObjetoVO> unArbolObjetos, Dictionary<string, object> unasPropiedades) {
            ObjetoVO unObjeto = unArbolObjetos.Root.Child.Data;
            if (unObjeto.TipoObjeto.Nombre.Equals(TipoObjetoVO.TiposObjetos.Maestro.ToString())) {
                UserTable unaTablaUsuario = ((ConexionVO.Compania).UserTables).Item(unObjeto.Nombre);
                foreach (Object unaLlave in unasPropiedades.Values) {
                    unaTablaUsuario.GetByKey(unaLlave.ToString());
                }
                foreach (PropiedadVO item in unObjeto.Propiedades.Values) {
                    if (item.Nombre.Equals("Code")) {
                        unaTablaUsuario.Code = item.Valor.ToString();
                    }
                    else if (item.Nombre.Equals("Name")) {
                        unaTablaUsuario.Name = item.Valor.ToString();
                    }
                    else {
                        unaTablaUsuario.UserFields.Fields.Item(item.Nombre).Value = item.Valor;
                    }
                }
                // What SAP refuses fails the change, as it does through the wrappers.
                if (unaTablaUsuario.Update() != 0) {
                    // The DI API reports failure as a non-zero return code, so the company's last
                    // error code and description become the exception text.
                    throw new Exception(ConexionVO.Compania.GetLastErrorCode() + System.Environment.NewLine + ConexionVO.Compania.GetLastErrorDescription());
                }
            }
            else {
                Type clase = CargarClase(unObjeto.Nombre);
                try {
                    object obj = Activator.CreateInstance(clase);
                    object[] parametrosSegundoMetodo = { unArbolObjetos.Root.Child };
                    object[] parametrosPrimerMetodo = new object[unasPropiedades.Count];
                    int indice = 0;
                    foreach (object item in unasPropiedades.Values) {
                        parametrosPrimerMetodo[indice++] = item;
                    }
                    // GetByKey must come first, so that SetPropiedades changes the loaded record
                    // and Actualizar saves that record rather than an empty one.
                    clase.InvokeMember("GetByKey", BindingFlags.InvokeMethod, null, obj, parametrosPrimerMetodo);
                    clase.InvokeMember("SetPropiedades", BindingFlags.InvokeMethod, null, obj, parametrosSegundoMetodo);
                    clase.InvokeMember("Actualizar", BindingFlags.InvokeMethod, null, obj, null);
                }
                catch (Exception ex) {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Creates a new SAP object from the property values. A user table needs its Code among the
        /// properties, since no key lookup happens on this path.
        /// </summary>
        private static void Adicionar(ITree<ObjetoVO> unArbolObjetos) {
            ObjetoVO unObjeto = unArbolObjetos.Root.Child.Data;
            if (unObjeto.TipoObjeto.Nombre.Equals(TipoObjetoVO.TiposObjetos.Maestro.ToString())) {
                UserTable unaTablaUsuario = ((ConexionVO.Compania).UserTables).Item(unObjeto.Nombre);
                foreach (PropiedadVO item in unObjeto.Propiedades.Values) {
                    if (item.Nombre.Equals("Code")) {
                        unaTablaUsuario.Code = item.Valor.ToString();
                    }
                    else if (item.Nombre.Equals("Name")) {
                        unaTablaUsuario.Name = item.Valor.ToString();
                    }
                    else {
                        unaTablaUsuario.UserFields.Fields.Item(item.Nombre).Value = item.Valor;
                    }
                }
                // A non-zero return from Add is turned into an exception carrying SAP's last error
                // code and description.
                if (unaTablaUsuario.Add() != 0) {
                    throw new Exception(ConexionVO.Compania.GetLastErrorCode() + System.Environment.NewLine + ConexionVO.Compania.GetLastErrorDescription());
                }
            }
            else {
                Type clase = CargarClase(unObjeto.Nombre);
                try {
                    object obj = Activator.CreateInstance(clase);
                    object[] parametros = { unArbolObjetos.Root.Child };
                    // Only the level-0 node is passed in; the generated SetPropiedades reads its
                    // children, including the line nodes, from that node.
                    clase.InvokeMember("SetPropiedades", BindingFlags.InvokeMethod, null, obj, parametros);
                    clase.InvokeMember("Adicionar", BindingFlags.InvokeMethod, null, obj, null);
                }
                catch (Exception ex) {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Fills property values from the inbound DataSet. User tables read table 1 only; other
        /// objects walk the tree from the level-0 node.
        /// </summary>
        private static void ObtenerValoresPropiedades(ITree<ObjetoVO> unArbolObjetos, DataSet unDataSetSincronizacion) {
            ObjetoVO unObjeto = unArbolObjetos.Root.Child.Data;
            if (unObjeto.TipoObjeto.Nombre.Equals(TipoObjetoVO.TiposObjetos.Maestro.ToString())) {
                DataTable unaTabla = unDataSetSincronizacion.Tables[1];
                foreach (PropiedadVO item in unObjeto.Propiedades.Values) {
                    // Each table holds one row per column: the column name is matched in
                    // NombreColumna and the value is read from column 1. A column name with no row
                    // makes the [0] index throw.
                    item.Valor = unaTabla.Select("NombreColumna = '" + item.PropiedadAsociada.Nombre + "'")[0].ItemArray.GetValue(1);
                }
            }
            else {
                ObtenerValoresPropiedades(unArbolObjetos.Root.Child, unDataSetSincronizacion, unArbolObjetos);
            }
        }

        /// <summary>
        /// Fills property values for one node from the DataSet and recurses. Line-type nodes read
        /// tables named "&lt;table&gt;-&lt;key&gt;-&lt;n&gt;" for n from 1 to the count in row 0,
        /// column 3 of the first line table; other nodes read "&lt;table&gt;-&lt;key&gt;".
        /// </summary>
        private static ITree<ObjetoVO> ObtenerValoresPropiedades(INode<ObjetoVO> unosObjetos, DataSet unDataSetSincronizacion, ITree<ObjetoVO> unArbol) {
            DataTable unaTabla;
            bool error = false;
            DataTable unaTablaLlaves = unDataSetSincronizacion.Tables[0];
            // The key name from the DataSet may carry padding, so it is trimmed before it
            // forms the names of the line tables and of the object's own table.
            string nombreLlave = unaTablaLlaves.Rows[0].ItemArray.GetValue(2).ToString().Trim();
            // The bridge is used to turn each incoming valid value into its SAP enum value.
            SBObob oSBOB = (SBObob)ConexionVO.Compania.GetBusinessObject(BoObjectTypes.BoBridge);
            // An object counts as a line collection when the first interface of its type exposes
            // SetCurrentLine and it is not at level "0".
            Type unaClase = Type.GetType(unosObjetos.Data.NombreCompleto).GetInterfaces()[0];
            MethodInfo unMetodo = unaClase.GetMethod("SetCurrentLine");
            if (unMetodo != null && !unosObjetos.Data.Nivel.Equals("0")) {
                // Looking up a missing DataTable by name returns null, so a missing first line
                // table reaches the explicit error below rather than a null reference.
                unaTabla = unDataSetSincronizacion.Tables[unosObjetos.Data.ObjetoCorrespondiente.Nombre + "-" + nombreLlave + "-1"];
                string numeroFilas;
                if (unaTabla != null) {
                    numeroFilas = unaTabla.Rows[0].ItemArray.GetValue(3).ToString();
                    int numero = System.Convert.ToInt32(numeroFilas);
                    // Example: a count of 3 reads tables "<table>-<key>-1" to "-3" and creates
                    // three copies with NumeroLinea 0, 1 and 2.
                    for (int i = 1; i <= numero; i++) {
                        error = false;
                        // Each line is a copy of the template node's object. The template is
                        // marked as such, so the writers skip it and write only the copies, which
                        // are added as its children.
                        ObjetoVO child = unosObjetos.Data.Copiar();
                        child.EsPlantilla = false;
                        unosObjetos.Data.EsPlantilla = true;
                        child.NumeroLinea = i - 1;
                        // A later line table that is missing gives null here, and the Select below
                        // then throws.
                        unaTabla = unDataSetSincronizacion.Tables[unosObjetos.Data.ObjetoCorrespondiente.Nombre + "-" + nombreLlave + "-" + i.ToString()];
                        foreach (PropiedadVO item in child.Propiedades.Values) {
                            try {
                                if (item.Obligatorio.Equals("True")) {
                                    if (unaTabla.Select("NombreColumna = '" + item.PropiedadAsociada.Nombre + "'")[0].ItemArray.GetValue(1).ToString().Length <= 0) {
                                        if (item.ValorDefecto.Length <= 0) {
                                            error = true;
                                            throw new Exception("El valor para la propiedad " + item.Nombre + " es de carácter obligatorio y no existe ningún valor para la línea " + i);
                                        }
                                        // The default takes the empty value's place, where the conversion below reads it.
                                        unaTabla.Select("NombreColumna = '" + item.PropiedadAsociada.Nombre + "'")[0][1] = item.ValorDefecto;
                                    }
                                }
                                // The raw text is first tried as a SAP valid value. If the
                                // conversion throws, the catch below keeps the raw value and
                                // converts it by type name.
                                item.Valor = oSBOB.ConvertValidValueToEnumValue(item.Tipo.Nombre, unaTabla.Select("NombreColumna = '" + item.PropiedadAsociada.Nombre + "'")[0].ItemArray.GetValue(1).ToString());
                            } catch (Exception ex) {
                                // The error flag separates a missing required value, which must
                                // fail the run, from a value that simply is not an enum and should
                                // fall back.
                                if (error) {
                                    throw new Exception(ex.Message);
                                }
                                item.Valor = unaTabla.Select("NombreColumna = '" + item.PropiedadAsociada.Nombre + "'")[0].ItemArray.GetValue(1);
                                try {
                                    // Only "datetime", "double" and "int32" are converted; any
                                    // other type keeps the DataTable value as it is.
                                    switch (item.Tipo.Nombre.ToLower()) {
                                        case "datetime":
                                            item.Valor = System.Convert.ToDateTime(item.Valor);
                                            break;
                                        case "double":
                                            item.Valor = System.Convert.ToDouble(item.Valor);
                                            break;
                                        case "int32":
                                            item.Valor = System.Convert.ToInt32(item.Valor);
                                            break;
                                        default:
                                            break;
                                    }
                                } catch (Exception ex2) {
                                    throw new Exception(ex2.Message);
                                }
                            }
                        }
                        // Line-type nodes stop here: their own children are not visited.
                        error = false;
                        unosObjetos.AddChild(child);
                    }
                }
                else {
                    throw new Exception("No ha sido definido una tabla en el esquema de sincronización tipo línea para el objeto " + unosObjetos.Data.Nombre);
                }
            } else {
                // A non-line node reads the single table "<objectTable>-<key>".
                unaTabla = unDataSetSincronizacion.Tables[unosObjetos.Data.ObjetoCorrespondiente.Nombre + "-" + nombreLlave];
                if (unaTabla == null) {
                    throw new Exception("El DataTable " + unosObjetos.Data.ObjetoCorrespondiente.Nombre + "-" + nombreLlave + "no se encuentra en el DataSet enviado");
                } else {
                    foreach (PropiedadVO item in unosObjetos.Data.Propiedades.Values) {
                        try {
                            if (item.Obligatorio.Equals("True")) {
                                // The required check runs only when the column has a row. A
                                // missing row is handled next and always fails, required or not.
                                if (unaTabla.Select("NombreColumna = '" + item.PropiedadAsociada.Nombre + "'").Length > 0) {
                                    if (unaTabla.Select("NombreColumna = '" + item.PropiedadAsociada.Nombre + "'")[0].ItemArray.GetValue(1).ToString().Length <= 0) {
                                        if (item.ValorDefecto.Length <= 0) {
                                            error = true;
                                            throw new Exception("El valor para la propiedad " + item.Nombre + " es de carácter obligatorio y no existe ningún valor");
                                        }
                                        // The default takes the empty value's place, where the conversion below reads it.
                                        unaTabla.Select("NombreColumna = '" + item.PropiedadAsociada.Nombre + "'")[0][1] = item.ValorDefecto;
                                    }
                                }
                            }
                            if (unaTabla.Select("NombreColumna = '" + item.PropiedadAsociada.Nombre + "'").Length > 0) {
                                item.Valor = oSBOB.ConvertValidValueToEnumValue(item.Tipo.Nombre, unaTabla.Select("NombreColumna = '" + item.PropiedadAsociada.Nombre + "'")[0].ItemArray.GetValue(1).ToString());
                            } else {
                                error = true;
                                // A property in the schema with no row in the table is a hard
                                // error, so the flag makes the catch throw again.
                                throw new Exception("La propiedad " + item.PropiedadAsociada.Nombre + " esta definida en el esquema pero no esta en el Dataset para el objeto " + unosObjetos.Data.Nombre);
                            }
                        } catch (Exception ex) {
                            if (error) {
                                throw new Exception(ex.Message);
                            }
                            item.Valor = unaTabla.Select("NombreColumna = '" + item.PropiedadAsociada.Nombre + "'")[0].ItemArray.GetValue(1);
                            try {
                                switch (item.Tipo.Nombre.ToLower()) {
                                    case "datetime":
                                        item.Valor = System.Convert.ToDateTime(item.Valor);
                                        break;
                                    case "double":
                                        item.Valor = System.Convert.ToDouble(item.Valor);
                                        break;
                                    case "int32":
                                        item.Valor = System.Convert.ToInt32(item.Valor);
                                        break;
                                    default:
                                        break;
                                }
                            } catch (Exception ex2) {
                                // The message adds the property name and raw value, so a bad
                                // conversion can be traced to its input.
                                throw new Exception(ex2.Message + " Propiedad " + item.Nombre + " Valor" + item.Valor);
                            }
                        }
                    }

                    // Every direct child is visited.
                    foreach (INode<ObjetoVO> nodo in unosObjetos.DirectChildren.Nodes) {
                        ObtenerValoresPropiedades(nodo, unDataSetSincronizacion, unArbol);
                    }
                }
            }
            // Callers ignore the returned tree; the work is done by changing the nodes in place.
            return unosObjetos.Tree;
        }

        /// <summary>
        /// Deletes the object in SAP. User tables load the record by key value, where the last
        /// GetByKey call decides it, and call Remove; other objects call the generated GetByKey and
        /// then Remover.
        /// </summary>
        private static void Borrar(ObjetoVO unObjeto, Dictionary<string, object> unasPropiedades) {
            if (unObjeto.TipoObjeto.Nombre.Equals(TipoObjetoVO.TiposObjetos.Maestro.ToString())) {
                UserTable unaTablaUsuario = ((ConexionVO.Compania).UserTables).Item(unObjeto.Nombre);
                foreach (Object unaLlave in unasPropiedades.Values) {
                    unaTablaUsuario.GetByKey(unaLlave.ToString());
                }
                // A non-zero return code from Remove is turned into an exception with SAP's last
                // error code and description.
                if (unaTablaUsuario.Remove() != 0) {
                    throw new Exception(ConexionVO.Compania.GetLastErrorCode() + System.Environment.NewLine + ConexionVO.Compania.GetLastErrorDescription());
                }
            }
            else {
                Type clase = CargarClase(unObjeto.Nombre);
                try {
                    object obj = Activator.CreateInstance(clase);
                    object[] parametrosPrimerMetodo = new object[unasPropiedades.Count];
                    int indice = 0;
                    foreach (object item in unasPropiedades.Values) {
                        parametrosPrimerMetodo[indice++] = item;
                    }
                    clase.InvokeMember("GetByKey", BindingFlags.InvokeMethod, null, obj, parametrosPrimerMetodo);
                    clase.InvokeMember("Remover", BindingFlags.InvokeMethod, null, obj, null);
                }
                catch (Exception ex) {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Builds the object tree of a sync definition: a root with no object, the single level-0
        /// object as its Child, and below that every object whose Padre names its parent and whose
        /// Nivel is one deeper.
        /// </summary>
        internal static ITree<ObjetoVO> ObtenerArbolObjetos(SincronizacionVO unaSincronizacion) {
            List<ObjetoVO> unaLista;
            ObjetoVO unObjeto;
            ITree<ObjetoVO> unArbolObjetos = NodeTree<ObjetoVO>.NewTree();
            int indice;
            unaLista = ObtenerObjetosNivel(unaSincronizacion.Objetos, 0, "");
            // An empty level-0 result makes this index throw. When several objects sit at level 0,
            // only the first in dictionary order is used.
            unObjeto = unaLista[0];
            INode<ObjetoVO> unNodo = unArbolObjetos.AddChild(unObjeto);
            unNodo.Data = unObjeto;
            INode<ObjetoVO> unNodoPadre = unNodo;
            indice = 1;
            // The post-increment passes level 1 here and leaves indice at 2 for the grandchildren.
            unaLista = ObtenerObjetosNivel(unaSincronizacion.Objetos, indice++, unObjeto.Nombre);
            foreach (ObjetoVO item in unaLista) {
                INode<ObjetoVO> unNodoHijo = unNodoPadre.AddChild(item);
                // Every child at level 1 looks for its own children at level 2.
                AdicionarNodosArbol(unNodoHijo, unaSincronizacion.Objetos, indice, item.Nombre);
            }
            return unArbolObjetos;
        }

        /// <summary>
        /// Attaches the objects at unNivel whose Padre is unNombre and recurses one level deeper
        /// for each of them. The recursion ends at a level where no object names this node as its
        /// parent.
        /// </summary>
        private static void AdicionarNodosArbol(INode<ObjetoVO> unNodo, Dictionary<string, ObjetoVO> unosObjetos, int unNivel, string unNombre) {
            List<ObjetoVO> unaLista;
            // The post-increment searches at the current level and leaves unNivel one higher for
            // the recursive calls.
            unaLista = ObtenerObjetosNivel(unosObjetos, unNivel++, unNombre);
            foreach (ObjetoVO item in unaLista) {
                INode<ObjetoVO> unNodoHijo = unNodo.AddChild(item);
                AdicionarNodosArbol(unNodoHijo, unosObjetos, unNivel, item.Nombre);
            }
        }

        /**
         * Metodo que se encarga de crear o borrar el archivo de validacion de carácter
         * temporal, el cual se utiliza para controlar que cuando una transacción se 
         * reversa y posteriormente se realiza la operación inversa que no este en
         * bucle
         */
        public static bool ArchivoValidacion(string unObjeto, Dictionary<string, object> unasLlaves, string unSentido) {
            // The file name is the object followed by "-" and each key value in dictionary order:
            // object "oItems" with a single key value "A1" gives "Validacion\oItems-A1". Both
            // directions must therefore supply the same values in the same order.
            string unaRutaArchivo = ConfigurationManager.AppSettings["LibreriasObjetos"].ToString() + @"Validacion\" + unObjeto;
            // The foreach casts each value to string, so non-string key values throw here.
            foreach (string unaLlave in unasLlaves.Values) {
                unaRutaArchivo = unaRutaArchivo + "-" + unaLlave.ToString();
            }
            // Key values come from outside, so the full path is checked to stay inside the
            // validation directory before any file is created or deleted.
            unaRutaArchivo = ObtenerRutaDentroDe(ConfigurationManager.AppSettings["LibreriasObjetos"].ToString() + @"Validacion\", unaRutaArchivo);
            // Si el archivo se esta sincronizando hacía el SAP, entonces, se debe crear el archivo de validación
            if (unSentido.Equals("HACIASAP")) {
                // Valide que exista el directorio
                if (!Directory.Exists(ConfigurationManager.AppSettings["LibreriasObjetos"].ToString() + @"Validacion\")) {
                    Directory.CreateDirectory(ConfigurationManager.AppSettings["LibreriasObjetos"].ToString() + @"Validacion\");
                }
                // File.Create returns an open stream, which is closed at once so the file is not
                // held open. An existing file of the same name is overwritten.
                File.Create(unaRutaArchivo).Close();
                // Siempre retorne true si se crea el objeto
                return true;
            }
            else {
                // Si el archivo existe lo elimina e indica que la operación viene de una sincronización previa
                if (File.Exists(unaRutaArchivo)) {
                    // Deleting the file means each inbound write skips at most one later outbound
                    // run for the same object and keys.
                    File.Delete(unaRutaArchivo);
                    return true;
                }
                else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the full form of unaRuta, or throws when it falls outside unDirectorio.
        /// "Validacion\..\x" resolves to a path outside the directory and is rejected. The
        /// directory keeps its trailing separator, so a sibling such as "ValidacionOtro" fails the
        /// prefix test. The length test rejects the directory itself, and the comparison ignores
        /// case.
        /// </summary>
        private static string ObtenerRutaDentroDe(string unDirectorio, string unaRuta) {
            string unDirectorioCompleto = Path.GetFullPath(unDirectorio);
            string unaRutaCompleta = Path.GetFullPath(unaRuta);
            if (!unaRutaCompleta.StartsWith(unDirectorioCompleto, StringComparison.OrdinalIgnoreCase) || unaRutaCompleta.Length <= unDirectorioCompleto.Length) {
                throw new Exception("La ruta del archivo de validación no es válida: " + unaRuta);
            }
            return unaRutaCompleta;
        }
        #endregion
    }
}
