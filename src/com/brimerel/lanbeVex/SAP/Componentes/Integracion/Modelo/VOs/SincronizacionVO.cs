namespace com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs
{
    using System.Collections.Generic;

    /// <summary>
    /// Sincronización iniciada: su código, la base de datos externa y los objetos que mueve, por código
    /// </summary>
    public class SincronizacionVO
    {
        #region Propiedades

        public string Codigo { get; set; }
        public FuenteDatosVO FuenteDatos { get; set; }
        public Dictionary<string, ObjetoVO> Objetos { get; set; }

        #endregion

        #region Constructor

        public SincronizacionVO()
        {
            this.Codigo = "";
            this.FuenteDatos = new FuenteDatosVO();
            this.Objetos = new Dictionary<string, ObjetoVO>();
        }

        #endregion
    }
}
