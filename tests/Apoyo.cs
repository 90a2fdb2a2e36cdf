namespace Pruebas
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Odbc;
    using System.IO;
    using SAPbobsCOM;
    using com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs;
    using ControladorIntegracion = com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.Controlador.Controlador;
    using ControladorProveedor = com.brimerel.lanbeVex.SAP.Componentes.ProveedorDatos.Modelo.Controlador.Controlador;

    /// <summary>
    /// What the tests share: changes as the external side sends them, SAP-to-database calls as a
    /// caller makes them, and reads of the external database and of the log.
    /// </summary>
    public static class Apoyo
    {
        /// <summary>Keys of this run, so that runs on the same database do not meet.</summary>
        public static readonly string Corrida = DateTime.Now.Ticks.ToString("x");

        /// <summary>A change: table 0 keyed by ItemCode, CardCode or Code, then the value tables.</summary>
        public static DataSet Cambio(string unaTabla, string unaSincronizacion, string unaLlave, string unValor)
        {
            DataSet unCambio = new DataSet();
            DataTable unaTablaLlaves = unCambio.Tables.Add(unaTabla);
            foreach (string unaColumna in new[] { "Sincronizacion", "Tabla", "Llave", "Valor" })
            {
                unaTablaLlaves.Columns.Add(unaColumna);
            }
            unaTablaLlaves.Rows.Add(unaSincronizacion, unaTabla, unaLlave, unValor);
            return unCambio;
        }

        /// <summary>A table of values (NombreColumna, Valor); unasLineas, when given, is the count of a line table.</summary>
        public static DataSet Valores(this DataSet unCambio, string unNombre, string unasLineas, params string[] unosValores)
        {
            DataTable unaTabla = unCambio.Tables.Add(unNombre);
            foreach (string unaColumna in new[] { "NombreColumna", "Valor", "Linea", "Lineas" })
            {
                unaTabla.Columns.Add(unaColumna);
            }
            for (int indice = 0; indice < unosValores.Length; indice += 2)
            {
                unaTabla.Rows.Add(unosValores[indice], unosValores[indice + 1], null, unasLineas);
            }
            return unCambio;
        }

        public static DataSet Articulo(string unaSincronizacion, string unCodigo, string unNombre, params string[] unosAlmacenes)
        {
            DataSet unCambio = Cambio("ARTICULOS", unaSincronizacion, "ItemCode", unCodigo)
                .Valores("ARTICULOS-ItemCode", null, "CODIGO", unCodigo, "NOMBRE", unNombre, "FUENTE", "Pruebas")
                .Valores("PRECIOS-ItemCode-1", "1", "LISTA", "2", "PRECIO", "7.25");
            for (int indice = 0; indice < unosAlmacenes.Length; indice++)
            {
                unCambio.Valores("ALMACENES-ItemCode-" + (indice + 1), unosAlmacenes.Length.ToString(), "ALMACEN", unosAlmacenes[indice]);
            }
            return unCambio;
        }

        /// <summary>SAP to the external database, as a caller does it.</summary>
        public static bool DesdeSap(string unObjeto, string unaSincronizacion, string unaLlave, string unValor)
        {
            ObjetoVO unObjetoRaiz = new ObjetoVO();
            unObjetoRaiz.Nombre = unObjeto;
            SincronizacionVO unaSincronizacionIniciada = ControladorIntegracion.CargarObjetosSincronizacionIniciada(unObjetoRaiz, unaSincronizacion, "DESDESAP");
            Dictionary<string, object> unasLlaves = new Dictionary<string, object>();
            unasLlaves.Add(unaLlave, unValor);
            ControladorIntegracion.ConectarCompania();
            return ControladorProveedor.Sincronizar(unaSincronizacionIniciada, unasLlaves);
        }

        public static object ObjetoSap(BoObjectTypes unTipo)
        {
            ControladorIntegracion.ConectarCompania();
            return ConexionVO.Compania.GetBusinessObject(unTipo);
        }

        /// <summary>The first column of the rows of a table of the external database for one code.</summary>
        public static List<string> Filas(string unaTabla, string unaColumna, string unCodigo)
        {
            ObjetoVO unObjetoRaiz = new ObjetoVO();
            unObjetoRaiz.Nombre = "MARCAS";
            List<string> unasFilas = new List<string>();
            using (OdbcConnection unaConexion = new OdbcConnection(ControladorIntegracion.CargarObjetosSincronizacionIniciada(unObjetoRaiz, "MAR-SAP-ADD", "DESDESAP").FuenteDatos.CadenaConexion))
            {
                unaConexion.Open();
                OdbcCommand unComando = new OdbcCommand("SELECT " + unaColumna + " FROM " + unaTabla + " WHERE CODIGO = ? ORDER BY 1", unaConexion);
                unComando.Parameters.AddWithValue("?", unCodigo);
                using (OdbcDataReader unLector = unComando.ExecuteReader())
                {
                    while (unLector.Read())
                    {
                        unasFilas.Add(Convert.ToString(unLector[0]));
                    }
                }
            }
            return unasFilas;
        }

        public static string UltimoLog()
        {
            string[] unasLineas = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Integracion.log"));
            return unasLineas[unasLineas.Length - 1];
        }
    }
}
