/*
 * Holds one log record. AlmacenarLog writes its fields in declaration order as one tab-separated
 * line, with Resultado as True or False, Llaves as space-separated key=value pairs, and a null
 * Llaves as an empty column.
 */
namespace com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs
{
    using System.Collections.Generic;

    /// <summary>
    /// Registro de una sincronización en el log
    /// </summary>
    public class LogVO
    {
        #region Propiedades

        public string Fechainicial { get; set; }
        public string Fechafinal { get; set; }
        public string Sincronizacion { get; set; }
        public string Objeto { get; set; }
        public string Operacion { get; set; }
        public string Sentido { get; set; }
        public bool Resultado { get; set; }
        public Dictionary<string, object> Llaves { get; set; }
        public string Comentario { get; set; }

        #endregion
    }
}
