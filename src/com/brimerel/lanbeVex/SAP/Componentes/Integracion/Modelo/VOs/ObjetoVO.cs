namespace com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs
{
    using System.Collections.Generic;

    /// <summary>
    /// Objeto SAP de una sincronización (el objeto raíz, o una colección de líneas) y su tabla externa
    /// </summary>
    public class ObjetoVO
    {
        #region Atributos

        private ObjetoVO objetoCorrespondiente;

        #endregion

        #region Propiedades

        public string Codigo { get; set; }
        public string Nombre { get; set; }
        /// <summary>Nombre completo del tipo SAP, por ejemplo SAPbobsCOM.ItemsClass, Interop.SAPbobsCOM</summary>
        public string NombreCompleto { get; set; }
        public string Nivel { get; set; }
        public string Padre { get; set; }
        public TipoObjetoVO TipoObjeto { get; set; }
        /// <summary>Propiedades por Nombre + " " + columna externa</summary>
        public Dictionary<string, PropiedadVO> Propiedades { get; set; }
        public bool Adicionar { get; set; }
        public bool Actualizar { get; set; }
        public bool Borrar { get; set; }
        public bool EsPlantilla { get; set; }
        public int NumeroLinea { get; set; }

        public ObjetoVO ObjetoCorrespondiente
        {
            get
            {
                if (this.objetoCorrespondiente == null)
                {
                    this.objetoCorrespondiente = new ObjetoVO();
                }
                return this.objetoCorrespondiente;
            }
            set { this.objetoCorrespondiente = value; }
        }

        #endregion

        #region Constructor

        public ObjetoVO()
        {
            this.Codigo = "";
            this.Nombre = "";
            this.NombreCompleto = "";
            this.Nivel = "";
            this.Padre = "";
            this.TipoObjeto = new TipoObjetoVO();
            this.Propiedades = new Dictionary<string, PropiedadVO>();
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Copia del objeto para una línea: nunca es plantilla, y lleva copias de las propiedades
        /// para que cada línea guarde sus propios valores
        /// </summary>
        public ObjetoVO Copiar()
        {
            ObjetoVO unaCopia = (ObjetoVO)this.MemberwiseClone();
            unaCopia.EsPlantilla = false;
            unaCopia.Propiedades = new Dictionary<string, PropiedadVO>();
            foreach (KeyValuePair<string, PropiedadVO> unaPropiedad in this.Propiedades)
            {
                unaCopia.Propiedades.Add(unaPropiedad.Key, unaPropiedad.Value.Copiar());
            }
            return unaCopia;
        }

        #endregion
    }
}
