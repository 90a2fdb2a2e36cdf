namespace com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs
{
    /// <summary>
    /// Tipo de una propiedad (Propiedad o CampoUsuario), y descripción de un campo de usuario
    /// </summary>
    public class TipoPropiedadVO
    {
        #region Enumeraciones

        public enum TiposObjetos
        {
            Propiedad,
            CampoUsuario
        }

        #endregion

        #region Propiedades

        public string Nombre { get; set; }
        public TipoVO Tipo { get; set; }
        public string TipoPropiedad { get; set; }

        #endregion

        #region Constructor

        public TipoPropiedadVO()
        {
            this.Nombre = "";
            this.Tipo = new TipoVO();
            this.TipoPropiedad = "";
        }

        #endregion
    }
}
