namespace com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs
{
    /// <summary>
    /// Base de datos externa de una sincronización
    /// </summary>
    public class FuenteDatosVO
    {
        #region Propiedades

        public string CadenaConexion { get; set; }

        #endregion

        #region Constructor

        public FuenteDatosVO()
        {
            this.CadenaConexion = "";
        }

        #endregion
    }
}
