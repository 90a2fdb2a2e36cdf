namespace com.brimerel.lanbeVex.SAP.Componentes.GeneradorCodigo.Modelo.VOs
{
    /// <summary>
    /// Campo de una clase generada que guarda un objeto de negocio SAP, por ejemplo oItems:
    /// un SAPbobsCOM.Items obtenido con GetBusinessObject(BoObjectTypes.oItems)
    /// </summary>
    public class CampoVO
    {
        #region Propiedades

        public string Nombre { get; set; }
        /// <summary>Tipo de objeto SAP (BoObjectTypes), por ejemplo oItems</summary>
        public string Objeto { get; set; }
        /// <summary>Tipo del campo, por ejemplo SAPbobsCOM.Items</summary>
        public string Tipo { get; set; }

        #endregion

        #region Constructor

        public CampoVO(string unObjeto)
        {
            this.Nombre = "";
            this.Objeto = unObjeto;
            this.Tipo = "SAPbobsCOM." + unObjeto.Substring(1);
        }

        #endregion
    }
}
