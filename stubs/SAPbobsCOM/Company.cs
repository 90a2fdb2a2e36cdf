// Stand-in for SAP Business One's DI API (assembly Interop.SAPbobsCOM) and its company database,
// which cannot be had here: the company connection, the business objects that Back end uses,
// their user fields, user tables and SBObob's enum conversions, kept in memory for the whole
// process. Only the members that Back end calls.
namespace SAPbobsCOM
{
    using System;

    /// <summary>
    /// Numbered 0 to 2 here, while in the DI API these names carry other, fixed object type
    /// numbers.
    /// </summary>
    public enum BoObjectTypes
    {
        oBusinessPartners,
        oItems,
        BoBridge
    }

    /// <summary>Each value is its valid value in the database, as a character.</summary>
    public enum BoCardTypes
    {
        cCustomer = 'C',
        cSupplier = 'S',
        cLid = 'L'
    }

    public class Company
    {
        private int ultimoError;
        private string ultimaDescripcion = "";

        public string Server { get; set; }
        public string CompanyDB { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool Connected { get; private set; }

        /// <summary>The key of the last record added through this company.</summary>
        internal string NuevoCodigo { get; set; }

        public UserTables UserTables
        {
            get { return new UserTables(this); }
        }

        /// <summary>
        /// Checks only Server and CompanyDB and reaches no server; UserName and Password are
        /// ignored, unlike the DI API, which logs in with them.
        /// </summary>
        public int Connect()
        {
            if (string.IsNullOrEmpty(this.Server) || string.IsNullOrEmpty(this.CompanyDB))
            {
                return this.Error(-111, "Servidor o base de datos de la compañía sin definir");
            }
            this.Connected = true;
            return 0;
        }

        public void Disconnect()
        {
            this.Connected = false;
        }

        public object GetBusinessObject(BoObjectTypes unTipo)
        {
            if (!this.Connected)
            {
                throw new InvalidOperationException("La compañía no está conectada");
            }
            switch (unTipo)
            {
                case BoObjectTypes.oItems:
                    return new ItemsClass(this);
                case BoObjectTypes.oBusinessPartners:
                    return new BusinessPartnersClass(this);
                default:
                    return new SBObob();
            }
        }

        public int GetLastErrorCode()
        {
            return this.ultimoError;
        }

        public string GetLastErrorDescription()
        {
            return this.ultimaDescripcion;
        }

        public void GetNewObjectCode(out string unCodigo)
        {
            unCodigo = this.NuevoCodigo;
        }

        internal int Error(int unCodigo, string unaDescripcion)
        {
            this.ultimoError = unCodigo;
            this.ultimaDescripcion = unaDescripcion;
            return unCodigo;
        }
    }

    public class UserTables
    {
        private readonly Company compania;

        internal UserTables(Company unaCompania)
        {
            this.compania = unaCompania;
        }

        /// <summary>
        /// Any key of UserFields.Definiciones passes as a user table here, Items included, unlike
        /// the DI API, which finds only tables defined as user tables.
        /// </summary>
        public UserTable Item(string unNombre)
        {
            if (!UserFields.Definiciones.ContainsKey(unNombre))
            {
                throw new ArgumentException("La tabla de usuario " + unNombre + " no existe");
            }
            return new UserTable(this.compania, unNombre);
        }
    }

    public class UserTable : ObjetoNegocio
    {
        internal UserTable(Company unaCompania, string unNombre) : base(unaCompania, unNombre, "Code")
        {
        }

        public string Code
        {
            get { return this.Leer<string>("Code"); }
            set { this.Escribir("Code", value); }
        }

        public string Name
        {
            get { return this.Leer<string>("Name"); }
            set { this.Escribir("Name", value); }
        }
    }

    /// <summary>Converts between a database's valid value and the number of an enum.</summary>
    public class SBObob
    {
        private static readonly Type[] enumeraciones = { typeof(BoCardTypes) };

        public object ConvertValidValueToEnumValue(string unTipo, string unValor)
        {
            Type unaEnumeracion = Enumeracion(unTipo);
            if (unValor == null || unValor.Length != 1 || !Enum.IsDefined(unaEnumeracion, (int)unValor[0]))
            {
                throw new ArgumentException("Valor no válido para " + unTipo + ": " + unValor);
            }
            return Enum.ToObject(unaEnumeracion, (int)unValor[0]);
        }

        public string ConvertEnumValueToValidValue(string unTipo, int unValor)
        {
            if (!Enum.IsDefined(Enumeracion(unTipo), unValor))
            {
                throw new ArgumentException("Valor no válido para " + unTipo + ": " + unValor);
            }
            return ((char)unValor).ToString();
        }

        private static Type Enumeracion(string unTipo)
        {
            foreach (Type unaEnumeracion in enumeraciones)
            {
                if (unaEnumeracion.Name.Equals(unTipo))
                {
                    return unaEnumeracion;
                }
            }
            throw new ArgumentException(unTipo + " no es una enumeración");
        }
    }
}
