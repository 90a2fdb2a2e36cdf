/*
 * Describes one class for the code generator. CrearClase puts EspacioNombres and Nombre into both
 * the template and the library path, writes one using line per ColeccionUsing entry and one field
 * per Campos entry. The constructor sets everything to empty values, so neither list is ever null.
 */
namespace com.brimerel.lanbeVex.SAP.Componentes.GeneradorCodigo.Modelo.VOs
{
    using System.Collections.Generic;

    /// <summary>
    /// Clase a generar: su espacio de nombres, nombre, using y campos
    /// </summary>
    public class ClaseVO
    {
        #region Propiedades

        public string EspacioNombres { get; set; }
        public string Nombre { get; set; }
        public List<string> ColeccionUsing { get; set; }
        public List<CampoVO> Campos { get; set; }

        #endregion

        #region Constructor

        public ClaseVO()
        {
            this.EspacioNombres = "";
            this.Nombre = "";
            this.ColeccionUsing = new List<string>();
            this.Campos = new List<CampoVO>();
        }

        #endregion
    }
}
