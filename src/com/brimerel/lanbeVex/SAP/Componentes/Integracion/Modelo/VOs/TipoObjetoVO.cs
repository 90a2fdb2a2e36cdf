namespace com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs
{
    /// <summary>
    /// Tipo de un objeto: Nombre es Objeto o Maestro (tabla de usuario), TipoObjeto la ruta del objeto en el wrapper (Items.WhsInfo)
    /// </summary>
    public class TipoObjetoVO
    {
        #region Enumeraciones

        public enum TiposObjetos
        {
            Objeto,
            Maestro
        }

        #endregion

        #region Propiedades

        public string Nombre { get; set; }
        public string TipoObjeto { get; set; }

        #endregion

        #region Constructor

        public TipoObjetoVO()
        {
            this.Nombre = "";
            this.TipoObjeto = "";
        }

        #endregion
    }
}
