namespace com.brimerel.lanbeVex.SAP.Componentes.ProveedorDatos.Modelo.Controlador
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs;
    using com.brimerel.lanbeVex.SAP.Componentes.ProveedorDatos.Modelo.DAOs;


    public static class Controlador
    {
        /// <summary>
        /// Obtener el conjunto de campos refentes a la interfaz propietaria noa asignada a los objetos SAP
        /// </summary>
        public static List<TipoPropiedadVO> ObtenerCamposUsuario(string unaClase, string unObjeto)
        {
            // Only forwards to the DAO; the controller holds no state.
            return ObjetoNegocioDAO.ObtenerCamposUsuario(unaClase, unObjeto);
        }

        /// <summary>
        /// Sincronizar una transacción
        /// </summary>
        /// <param name="unaSincronizacion">Descripción de la transacción a sincronizar</param>
        /// <param name="unDiccionario">Conversión de parámetros y valores a utilizar en sincronizar</param>
        public static bool Sincronizar(SincronizacionVO unaSincronizacion, Dictionary<string, Object> unDiccionario)
        {
            return ObjetoNegocioDAO.Sincronizar(unaSincronizacion, unDiccionario);   
        }

        /// <summary>
        /// Sincronizar una lista de transacciones 
        /// </summary>
        /// <param name="unDataSetSincronizacion">Estructura de transacciones a sincrinizar</param>
        /// <returns>Errores generados durante el proceso de sincronización</returns>
        public static Hashtable Sincronizar(DataSet unDataSetSincronizacion)
        {
            return ObjetoNegocioDAO.Sincronizar(unDataSetSincronizacion);
        }
    }
}
