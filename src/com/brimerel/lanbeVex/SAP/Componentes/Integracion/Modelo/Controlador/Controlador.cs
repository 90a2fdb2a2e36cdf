/*
 * Holds the process-wide SAP company connection in ConexionVO, writes the log, and answers lookups
 * in the integration XML file. Each lookup method reads the file again through Configuracion, so
 * edits take effect without a restart. Filas and Texto do all row matching: a missing table gives
 * no rows and a missing column gives empty text, so gaps in the configuration produce empty
 * results rather than errors. CargarObjetosSincronizacionIniciada joins Sincronizacion rows to
 * Objeto rows through the Objetos column, and Objeto rows to Propiedad rows through the object's
 * Codigo. ConectarCompania must run before any code that uses ConexionVO.Compania.
 */
namespace com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.Controlador
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.IO;
    using System.Text;
    using SAPbobsCOM;
    using com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs;

    /// <summary>
    /// Conexión a la compañía SAP, log y configuración de la integración (un archivo XML con
    /// elementos Sincronizacion, Objeto, Propiedad y ValorAsociado)
    /// </summary>
    public static class Controlador
    {
        #region Metodos

        /// <summary>
        /// Conecta la compañía con los parámetros de la configuración, si no está conectada
        /// </summary>
        public static void ConectarCompania()
        {
            try
            {
                // The Company object is created once and reused. Because it reconnects only when
                // not connected, calling this method again while connected does nothing.
                if (ConexionVO.Compania == null)
                {
                    ConexionVO.Compania = new Company();
                }
                if (!ConexionVO.Compania.Connected)
                {
                    ConexionVO.Compania.Server = ConfigurationManager.AppSettings["Servidor"];
                    ConexionVO.Compania.CompanyDB = ConfigurationManager.AppSettings["BaseDatosCompania"];
                    ConexionVO.Compania.UserName = ConfigurationManager.AppSettings["UsuarioCompania"];
                    ConexionVO.Compania.Password = ConfigurationManager.AppSettings["ClaveCompania"];
                    // Connect returns 0 on success. On failure the Company object stays in
                    // ConexionVO unconnected, and the next call sets the settings again and
                    // retries.
                    if (ConexionVO.Compania.Connect() != 0)
                    {
                        throw new Exception(ConexionVO.Compania.GetLastErrorDescription());
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static void DesconectarCompania()
        {
            // The Company object stays in ConexionVO after disconnecting, so a later
            // ConectarCompania reconnects the same instance.
            if (ConexionVO.Compania != null && ConexionVO.Compania.Connected)
            {
                ConexionVO.Compania.Disconnect();
            }
        }

        /// <summary>
        /// Adiciona una línea al archivo de log
        /// </summary>
        public static void AlmacenarLog(LogVO unLog)
        {
            try
            {
                StringBuilder unasLlaves = new StringBuilder();
                // A null Llaves dictionary leaves the keys column empty; otherwise {ItemCode:
                // A-100} is written as "ItemCode=A-100".
                if (unLog.Llaves != null)
                {
                    foreach (KeyValuePair<string, object> unaLlave in unLog.Llaves)
                    {
                        unasLlaves.Append(unaLlave.Key + "=" + unaLlave.Value + " ");
                    }
                }
                // Line breaks become spaces so that each record stays on one line of the log.
                string unComentario = Convert.ToString(unLog.Comentario).Replace("\r", " ").Replace("\n", " ");
                // Columns are written in this order and separated by tabs, with Resultado as True
                // or False. AppendAllText creates the file if it does not exist.
                File.AppendAllText(Ruta("ArchivoLog"), string.Join("\t", unLog.Fechainicial, unLog.Fechafinal, unLog.Sincronizacion, unLog.Objeto, unLog.Operacion, unLog.Sentido, unLog.Resultado, unasLlaves.ToString().Trim(), unComentario) + Environment.NewLine);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Otro nombre configurado para una llave, o una propiedad con nombre vacío
        /// </summary>
        public static PropiedadVO ObtenerValorAsociado(PropiedadVO unaPropiedad)
        {
            PropiedadVO unValorAsociado = new PropiedadVO();
            // Every matching row overwrites Nombre, so the last ValorAsociado row in the file
            // wins. With no match, the returned new PropiedadVO keeps an empty Nombre.
            foreach (DataRow unaFila in Filas(Configuracion(), "ValorAsociado", "Nombre", unaPropiedad.Nombre))
            {
                unValorAsociado.Nombre = Texto(unaFila, "Asociado");
            }
            return unValorAsociado;
        }

        /// <summary>
        /// Nombre del objeto raíz de la sincronización unaLlaveLocal cuya tabla externa es unaTabla, o vacío
        /// </summary>
        public static string ObtenerObjetoCorrespondiente(string unaTabla, string unaLlaveLocal)
        {
            DataSet unaConfiguracion = Configuracion();
            foreach (DataRow unaSincronizacion in Filas(unaConfiguracion, "Sincronizacion", "Codigo", unaLlaveLocal))
            {
                foreach (DataRow unObjeto in Filas(unaConfiguracion, "Objeto", "Objetos", Texto(unaSincronizacion, "Objetos")))
                {
                    // Only root objects (Nivel 0) are compared, and the first match in file order
                    // is returned.
                    if (Texto(unObjeto, "Nivel").Equals("0") && Texto(unObjeto, "ObjetoCorrespondiente").Equals(unaTabla))
                    {
                        return Texto(unObjeto, "Nombre");
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Carga la sincronización unaLlaveLocal en el sentido dado, con todos los objetos de su grupo
        /// </summary>
        public static SincronizacionVO CargarObjetosSincronizacionIniciada(ObjetoVO unObjeto, string unaLlaveLocal, string unSentido)
        {
            try
            {
                DataSet unaConfiguracion = Configuracion();
                // Several Sincronizacion rows may share one Codigo with different Sentido values.
                // The first row whose Sentido matches is the one loaded, and the method returns
                // inside the loop.
                foreach (DataRow unaFila in Filas(unaConfiguracion, "Sincronizacion", "Codigo", unaLlaveLocal))
                {
                    if (!Texto(unaFila, "Sentido").Equals(unSentido))
                    {
                        continue;
                    }
                    SincronizacionVO unaSincronizacion = new SincronizacionVO();
                    // Every object in the group gets the same operation. Any text other than Add,
                    // Update or Delete leaves all three flags false.
                    string unaOperacion = Texto(unaFila, "Operacion");
                    unaSincronizacion.Codigo = unaLlaveLocal;
                    unaSincronizacion.FuenteDatos.CadenaConexion = Texto(unaFila, "CadenaConexion");
                    foreach (DataRow unaFilaObjeto in Filas(unaConfiguracion, "Objeto", "Objetos", Texto(unaFila, "Objetos")))
                    {
                        ObjetoVO unObjetoSincronizacion = new ObjetoVO();
                        unObjetoSincronizacion.Codigo = Texto(unaFilaObjeto, "Codigo");
                        unObjetoSincronizacion.Nombre = Texto(unaFilaObjeto, "Nombre");
                        unObjetoSincronizacion.NombreCompleto = Texto(unaFilaObjeto, "NombreCompleto");
                        unObjetoSincronizacion.Nivel = Texto(unaFilaObjeto, "Nivel");
                        unObjetoSincronizacion.Padre = Texto(unaFilaObjeto, "Padre");
                        unObjetoSincronizacion.TipoObjeto.Nombre = Texto(unaFilaObjeto, "TipoObjeto");
                        unObjetoSincronizacion.TipoObjeto.TipoObjeto = Texto(unaFilaObjeto, "Ruta");
                        unObjetoSincronizacion.ObjetoCorrespondiente.Nombre = Texto(unaFilaObjeto, "ObjetoCorrespondiente");
                        unObjetoSincronizacion.Adicionar = unaOperacion.Equals("Add");
                        unObjetoSincronizacion.Actualizar = unaOperacion.Equals("Update");
                        unObjetoSincronizacion.Borrar = unaOperacion.Equals("Delete");
                        // The root object must be the one the caller named; Programa, for example,
                        // passes oItems. Line objects (other levels) are not checked.
                        if (unObjetoSincronizacion.Nivel.Equals("0") && !unObjetoSincronizacion.Nombre.Equals(unObjeto.Nombre))
                        {
                            throw new Exception("La sincronización " + unaLlaveLocal + " no es del objeto " + unObjeto.Nombre);
                        }
                        foreach (DataRow unaFilaPropiedad in Filas(unaConfiguracion, "Propiedad", "Objeto", unObjetoSincronizacion.Codigo))
                        {
                            PropiedadVO unaPropiedad = new PropiedadVO();
                            unaPropiedad.Nombre = Texto(unaFilaPropiedad, "Nombre");
                            unaPropiedad.Tipo.Nombre = Texto(unaFilaPropiedad, "Tipo");
                            unaPropiedad.TipoPropiedad.Nombre = Texto(unaFilaPropiedad, "TipoPropiedad");
                            unaPropiedad.Obligatorio = Texto(unaFilaPropiedad, "Obligatorio");
                            unaPropiedad.ValorDefecto = Texto(unaFilaPropiedad, "ValorDefecto");
                            unaPropiedad.PropiedadAsociada.Nombre = Texto(unaFilaPropiedad, "PropiedadAsociada");
                            // Properties are keyed by name plus external column, for example
                            // "ItemCode CODIGO", so one property may map to several columns. The
                            // same pair appearing twice makes Dictionary.Add throw.
                            unObjetoSincronizacion.Propiedades.Add(unaPropiedad.Nombre + " " + unaPropiedad.PropiedadAsociada.Nombre, unaPropiedad);
                        }
                        // Objects are keyed by their Codigo, so two Objeto rows with the same
                        // Codigo in one group make Add throw.
                        unaSincronizacion.Objetos.Add(unObjetoSincronizacion.Codigo, unObjetoSincronizacion);
                    }
                    return unaSincronizacion;
                }
                // Reached when no row has this code and direction. That includes a missing
                // Sincronizacion table, because Filas then returns no rows.
                throw new Exception("No existe la sincronización " + unaLlaveLocal + " en sentido " + unSentido);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private static DataSet Configuracion()
        {
            DataSet unaConfiguracion = new DataSet();
            // Without a schema, ReadXml infers one table per repeated element name. That gives
            // Sincronizacion, Objeto, Propiedad and ValorAsociado tables with text columns, which
            // Filas compares as strings.
            unaConfiguracion.ReadXml(Ruta("ArchivoIntegracion"));
            return unaConfiguracion;
        }

        /// <summary>
        /// Filas de una tabla de la configuración cuya columna tiene el valor dado
        /// </summary>
        private static List<DataRow> Filas(DataSet unaConfiguracion, string unaTabla, string unaColumna, string unValor)
        {
            List<DataRow> unasFilas = new List<DataRow>();
            if (unaConfiguracion.Tables.Contains(unaTabla))
            {
                foreach (DataRow unaFila in unaConfiguracion.Tables[unaTabla].Rows)
                {
                    // The comparison is an ordinal, case-sensitive string match on the cell's
                    // text.
                    if (Texto(unaFila, unaColumna).Equals(unValor))
                    {
                        unasFilas.Add(unaFila);
                    }
                }
            }
            return unasFilas;
        }

        private static string Texto(DataRow unaFila, string unaColumna)
        {
            // A DBNull cell converts to "", so a null cell and a missing column read the same way.
            return unaFila.Table.Columns.Contains(unaColumna) ? Convert.ToString(unaFila[unaColumna]) : "";
        }

        /// <summary>
        /// Ruta de un archivo de la configuración, relativa a la carpeta del programa
        /// </summary>
        private static string Ruta(string unParametro)
        {
            // If the setting holds an absolute path, Path.Combine returns it unchanged; a missing
            // setting makes Path.Combine throw.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings[unParametro]);
        }

        #endregion
    }
}
