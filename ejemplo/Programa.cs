// Example program of Back end: it does the calling program's part and no more. Run it with
// MONO_IOMAP=all from its output folder (see README.md).
namespace Ejemplo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs;
    using com.brimerel.lanbeVex.SAP.Componentes.ProveedorDatos.Modelo.Controlador;
    using ControladorIntegracion = com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.Controlador.Controlador;

    public static class Programa
    {
        public static void Main()
        {
            ControladorIntegracion.ConectarCompania();
            foreach (string unObjeto in new[] { "Items", "Items.WhsInfo" })
            {
                foreach (TipoPropiedadVO unCampo in Controlador.ObtenerCamposUsuario("oItems", unObjeto))
                {
                    Console.WriteLine("Campo de usuario de " + unObjeto + ": " + unCampo.Nombre + " (" + unCampo.Tipo.Nombre + ")");
                }
            }

            // An item with two warehouse lines, from the external database into SAP
            DataSet unCambio = new DataSet();
            DataTable unaTabla = unCambio.Tables.Add("ARTICULOS");
            foreach (string unaColumna in new[] { "Sincronizacion", "Tabla", "Llave", "Valor" })
            {
                unaTabla.Columns.Add(unaColumna);
            }
            unaTabla.Rows.Add("ART-ADD", "ARTICULOS", "ItemCode", "A-100");
            AdicionarValores(unCambio, "ARTICULOS-ItemCode", "CODIGO", "A-100", "NOMBRE", "Tornillo", "FUENTE", "Ejemplo");
            AdicionarValores(unCambio, "PRECIOS-ItemCode-1", "LISTA", "1", "PRECIO", "9.5").Rows[0][3] = "1";
            AdicionarValores(unCambio, "ALMACENES-ItemCode-1", "ALMACEN", "01").Rows[0][3] = "2";
            AdicionarValores(unCambio, "ALMACENES-ItemCode-2", "ALMACEN", "02");
            Hashtable unaRespuesta = Controlador.Sincronizar(unCambio);
            Console.WriteLine("Hacia SAP: Resultado=" + unaRespuesta["Resultado"] + " LLaveObjeto=" + unaRespuesta["LLaveObjeto"]);

            // The same item from SAP into the external database: the first change is the echo of
            // the write just made and is skipped, the second one is written
            ObjetoVO unObjetoRaiz = new ObjetoVO();
            unObjetoRaiz.Nombre = "oItems";
            SincronizacionVO unaSincronizacion = ControladorIntegracion.CargarObjetosSincronizacionIniciada(unObjetoRaiz, "ART-SAP-UPD", "DESDESAP");
            Dictionary<string, object> unasLlaves = new Dictionary<string, object>();
            unasLlaves.Add("ItemCode", "A-100");
            ControladorIntegracion.ConectarCompania();
            Console.WriteLine("Desde SAP (eco): " + Controlador.Sincronizar(unaSincronizacion, unasLlaves));
            Console.WriteLine("Desde SAP: " + Controlador.Sincronizar(unaSincronizacion, unasLlaves));
            ControladorIntegracion.DesconectarCompania();
        }

        /// <summary>
        /// A table of the change: one row per column (NombreColumna, Valor); a line table's row 0
        /// holds the number of lines in column 3
        /// </summary>
        private static DataTable AdicionarValores(DataSet unCambio, string unNombre, params string[] unosValores)
        {
            DataTable unaTabla = unCambio.Tables.Add(unNombre);
            foreach (string unaColumna in new[] { "NombreColumna", "Valor", "Linea", "Lineas" })
            {
                unaTabla.Columns.Add(unaColumna);
            }
            for (int indice = 0; indice < unosValores.Length; indice += 2)
            {
                unaTabla.Rows.Add(unosValores[indice], unosValores[indice + 1]);
            }
            return unaTabla;
        }
    }
}
