// Stand-in for SAP Business One's DI API (see Company.cs): the records behind business objects,
// line collections, user tables and their user fields, in memory for the whole process.
namespace SAPbobsCOM
{
    using System;
    using System.Collections.Generic;

    public enum BoFieldTypes
    {
        db_Alpha,
        db_Numeric,
        db_Float
    }

    /// <summary>A record or a line: its values and user fields, and its own line collections.</summary>
    internal class Registro
    {
        internal Dictionary<string, object> Valores = new Dictionary<string, object>();
        internal Dictionary<string, List<Registro>> Lineas = new Dictionary<string, List<Registro>>();

        internal bool Vacio
        {
            get { return this.Valores.Count == 0 && this.Lineas.Count == 0; }
        }

        /// <summary>A deep copy that leaves out the lines on which nothing was set.</summary>
        internal Registro Copiar()
        {
            Registro unaCopia = new Registro();
            unaCopia.Valores = new Dictionary<string, object>(this.Valores);
            foreach (KeyValuePair<string, List<Registro>> unaColeccion in this.Lineas)
            {
                List<Registro> unasLineas = new List<Registro>();
                foreach (Registro unaLinea in unaColeccion.Value)
                {
                    Registro unaLineaCopia = unaLinea.Copiar();
                    if (!unaLineaCopia.Vacio)
                    {
                        unasLineas.Add(unaLineaCopia);
                    }
                }
                if (unasLineas.Count > 0)
                {
                    unaCopia.Lineas[unaColeccion.Key] = unasLineas;
                }
            }
            return unaCopia;
        }
    }

    /// <summary>What holds values: a business object, a user table or the current line of a collection.</summary>
    public abstract class Objeto
    {
        private readonly string tipo;

        protected Objeto(string unTipo)
        {
            this.tipo = unTipo;
        }

        internal abstract Registro Registro { get; }

        public UserFields UserFields
        {
            get { return new UserFields(this, this.tipo); }
        }

        protected T Leer<T>(string unNombre)
        {
            object unValor;
            if (this.Registro.Valores.TryGetValue(unNombre, out unValor))
            {
                return (T)unValor;
            }
            return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
        }

        protected void Escribir(string unNombre, object unValor)
        {
            this.Registro.Valores[unNombre] = unValor;
        }
    }

    /// <summary>A business object or user table: records stored by their key.</summary>
    public abstract class ObjetoNegocio : Objeto
    {
        /// <summary>
        /// Records live in this static map for the life of the process and are shared by every
        /// Company object, whatever its Server or CompanyDB; the DI API keeps them in the company's
        /// database instead.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, Registro>> baseDatos = new Dictionary<string, Dictionary<string, Registro>>();
        private readonly Company compania;
        private readonly string tipo;
        private readonly string llave;
        private Registro registro = new Registro();
        private string llaveCargada;

        internal ObjetoNegocio(Company unaCompania, string unTipo, string unaLlave) : base(unTipo)
        {
            this.compania = unaCompania;
            this.tipo = unTipo;
            this.llave = unaLlave;
        }

        internal override Registro Registro
        {
            get { return this.registro; }
        }

        private Dictionary<string, Registro> Tabla
        {
            get
            {
                lock (baseDatos)
                {
                    if (!baseDatos.ContainsKey(this.tipo))
                    {
                        baseDatos[this.tipo] = new Dictionary<string, Registro>();
                    }
                    return baseDatos[this.tipo];
                }
            }
        }

        public int Add()
        {
            string unaLlave = Convert.ToString(this.Leer<object>(this.llave));
            if (string.IsNullOrEmpty(unaLlave) || this.Tabla.ContainsKey(unaLlave))
            {
                return this.compania.Error(-10, this.tipo + ": la llave '" + unaLlave + "' está vacía o ya existe");
            }
            this.Tabla[unaLlave] = this.registro.Copiar();
            this.compania.NuevoCodigo = unaLlave;
            this.Close();
            return 0;
        }

        public int Update()
        {
            if (this.llaveCargada == null)
            {
                return this.SinCargar();
            }
            this.Tabla[this.llaveCargada] = this.registro.Copiar();
            return 0;
        }

        public int Remove()
        {
            if (this.llaveCargada == null)
            {
                return this.SinCargar();
            }
            this.Tabla.Remove(this.llaveCargada);
            this.Close();
            return 0;
        }

        /// <summary>Drops the changes made to the loaded record.</summary>
        public int Cancel()
        {
            if (this.llaveCargada == null)
            {
                return this.SinCargar();
            }
            this.registro = this.Tabla[this.llaveCargada].Copiar();
            return 0;
        }

        public int Close()
        {
            this.registro = new Registro();
            this.llaveCargada = null;
            return 0;
        }

        public bool GetByKey(string unaLlave)
        {
            Registro unRegistro;
            if (unaLlave == null || !this.Tabla.TryGetValue(unaLlave, out unRegistro))
            {
                this.compania.Error(-2028, this.tipo + ": no existe el registro '" + unaLlave + "'");
                return false;
            }
            this.registro = unRegistro.Copiar();
            this.llaveCargada = unaLlave;
            return true;
        }

        private int SinCargar()
        {
            return this.compania.Error(-1, this.tipo + ": no se ha cargado ningún registro");
        }
    }

    /// <summary>A line collection of its owner's current record; it always has a current line.</summary>
    public abstract class Lineas : Objeto
    {
        private readonly Objeto duenio;
        private readonly string nombre;
        private int actual;

        internal Lineas(Objeto unDuenio, string unNombre) : base(unNombre)
        {
            this.duenio = unDuenio;
            this.nombre = unNombre;
        }

        private List<Registro> Lista
        {
            get
            {
                List<Registro> unasLineas;
                if (!this.duenio.Registro.Lineas.TryGetValue(this.nombre, out unasLineas))
                {
                    unasLineas = new List<Registro>();
                    unasLineas.Add(new Registro());
                    this.duenio.Registro.Lineas[this.nombre] = unasLineas;
                }
                return unasLineas;
            }
        }

        internal override Registro Registro
        {
            get { return this.Lista[Math.Min(this.actual, this.Lista.Count - 1)]; }
        }

        public int Count
        {
            get { return this.Lista.Count; }
        }

        public void SetCurrentLine(int unaLinea)
        {
            if (unaLinea < 0 || unaLinea >= this.Count)
            {
                throw new ArgumentOutOfRangeException("unaLinea", this.nombre + " no tiene la línea " + unaLinea);
            }
            this.actual = unaLinea;
        }

        public void Add()
        {
            this.Lista.Add(new Registro());
            this.actual = this.Lista.Count - 1;
        }
    }

    public class UserFields
    {
        /// <summary>The user fields of each object, line collection and user table: name, type, ….</summary>
        internal static readonly Dictionary<string, object[]> Definiciones = new Dictionary<string, object[]>
        {
            { "Items", new object[] { "U_Fuente", BoFieldTypes.db_Alpha, "U_Peso", BoFieldTypes.db_Float } },
            { "WhsInfo", new object[] { "U_Ubicacion", BoFieldTypes.db_Alpha } },
            { "BusinessPartners", new object[] { "U_Segmento", BoFieldTypes.db_Alpha } },
            { "ContactEmployees", new object[] { "U_Cargo", BoFieldTypes.db_Alpha } },
            { "MARCAS", new object[] { "U_Pais", BoFieldTypes.db_Alpha } }
        };

        /// <summary>
        /// The definitions are a fixed table here, unlike the DI API, which reads an object's user
        /// fields from the company's database; a type with no entry gets no fields.
        /// </summary>
        internal UserFields(Objeto unObjeto, string unTipo)
        {
            object[] unasDefiniciones;
            if (!Definiciones.TryGetValue(unTipo, out unasDefiniciones))
            {
                unasDefiniciones = new object[0];
            }
            this.Fields = new Fields(unObjeto, unasDefiniciones);
        }

        public Fields Fields { get; private set; }
    }

    public class Fields
    {
        private readonly Objeto objeto;
        private readonly object[] definiciones;

        internal Fields(Objeto unObjeto, object[] unasDefiniciones)
        {
            this.objeto = unObjeto;
            this.definiciones = unasDefiniciones;
        }

        public int Count
        {
            get { return this.definiciones.Length / 2; }
        }

        /// <summary>A field by its name or its index.</summary>
        public Field Item(object unIndice)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (unIndice.Equals(i) || unIndice.Equals(this.definiciones[2 * i]))
                {
                    return new Field(this.objeto, (string)this.definiciones[2 * i], (BoFieldTypes)this.definiciones[2 * i + 1]);
                }
            }
            throw new ArgumentException("El campo de usuario " + unIndice + " no existe");
        }
    }

    public class Field
    {
        private readonly Objeto objeto;

        internal Field(Objeto unObjeto, string unNombre, BoFieldTypes unTipo)
        {
            this.objeto = unObjeto;
            this.Name = unNombre;
            this.Type = unTipo;
        }

        public string Name { get; private set; }
        public BoFieldTypes Type { get; private set; }

        public object Value
        {
            get
            {
                object unValor;
                if (this.objeto.Registro.Valores.TryGetValue(this.Name, out unValor))
                {
                    return unValor;
                }
                return this.Type == BoFieldTypes.db_Alpha ? (object)"" : 0;
            }
            set { this.objeto.Registro.Valores[this.Name] = value; }
        }
    }
}
