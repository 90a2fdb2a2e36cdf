namespace com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs
{
    /// <summary>
    /// Tipo del valor de una propiedad: String, Double, Int32, DateTime o el nombre de una enumeración SAP
    /// </summary>
    public class TipoVO
    {
        #region Propiedades

        public string Nombre { get; set; }

        #endregion

        #region Constructor

        public TipoVO()
        {
            this.Nombre = "";
        }

        #endregion
    }
}
