namespace com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs
{
    /// <summary>
    /// Conexión a la compañía SAP, compartida por todo el proceso
    /// </summary>
    public static class ConexionVO
    {
        #region Propiedades

        public static SAPbobsCOM.Company Compania { get; set; }

        #endregion
    }
}
