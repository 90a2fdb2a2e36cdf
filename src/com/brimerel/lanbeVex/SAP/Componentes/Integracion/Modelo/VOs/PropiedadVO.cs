/*
 * Carries one configured property and its value. CargarObjetosSincronizacionIniciada fills its
 * name, types, Obligatorio, ValorDefecto and PropiedadAsociada.Nombre from the configuration, and
 * ObjetoVO.Copiar gives each line its own copy.
 */
namespace com.brimerel.lanbeVex.SAP.Componentes.Integracion.Modelo.VOs
{
    /// <summary>
    /// Propiedad de un objeto y su valor; PropiedadAsociada.Nombre es la columna externa
    /// </summary>
    public class PropiedadVO
    {
        #region Atributos

        private PropiedadVO propiedadAsociada;

        #endregion

        #region Propiedades

        public string Nombre { get; set; }
        public object Valor { get; set; }
        public TipoVO Tipo { get; set; }
        public TipoPropiedadVO TipoPropiedad { get; set; }
        /// <summary>True o False</summary>
        public string Obligatorio { get; set; }
        public string ValorDefecto { get; set; }

        public PropiedadVO PropiedadAsociada
        {
            get
            {
                // Created on first access, so code can read PropiedadAsociada.Nombre without
                // checking for null; an unset association reads as an empty name.
                if (this.propiedadAsociada == null)
                {
                    this.propiedadAsociada = new PropiedadVO();
                }
                return this.propiedadAsociada;
            }
            set { this.propiedadAsociada = value; }
        }

        #endregion

        #region Constructor

        public PropiedadVO()
        {
            this.Nombre = "";
            this.Valor = "";
            this.Tipo = new TipoVO();
            this.TipoPropiedad = new TipoPropiedadVO();
            this.Obligatorio = "False";
            this.ValorDefecto = "";
        }

        #endregion

        #region Metodos

        /// <summary>
        /// MemberwiseClone copies shallowly. The copy gets its own Valor slot, but it shares the
        /// Tipo, TipoPropiedad and PropiedadAsociada objects with the original, so changing
        /// Tipo.Nombre on one changes it on both.
        /// </summary>
        public PropiedadVO Copiar()
        {
            return (PropiedadVO)this.MemberwiseClone();
        }

        #endregion
    }
}
