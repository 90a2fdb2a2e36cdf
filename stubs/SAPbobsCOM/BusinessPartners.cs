// Stand-in for SAP Business One's DI API (see Company.cs): business partners and their line
// collections. Each class implements exactly one interface, which declares all of its members.
namespace SAPbobsCOM
{
    /// <summary>
    /// Each interface in this stub declares only a few members of the DI API type of the same name.
    /// The real BusinessPartners, for example, also has phone and e-mail properties, so code
    /// compiled against the stub can use only what is declared here.
    /// </summary>
    public interface BusinessPartners
    {
        string CardCode { get; set; }
        string CardName { get; set; }
        BoCardTypes CardType { get; set; }
        ContactEmployees ContactEmployees { get; }
        BPAddresses Addresses { get; }
        BPAccountReceivable AccountRecivablePayables { get; }
        BPPaymentMethods BPPaymentMethods { get; }
        BPWithholdingTax BPWithholdingTax { get; }
        BPPaymentDates BPPaymentDates { get; }
        BPBankAccounts BPBankAccounts { get; }
        BPFiscalTaxID FiscalTaxID { get; }
        UserFields UserFields { get; }
        int Add();
        int Update();
        int Remove();
        int Cancel();
        int Close();
        bool GetByKey(string unaLlave);
    }

    public interface ContactEmployees
    {
        string Name { get; set; }
        int Count { get; }
        UserFields UserFields { get; }
        void SetCurrentLine(int unaLinea);
        void Add();
    }

    public interface BPAddresses
    {
        string AddressName { get; set; }
        int Count { get; }
        UserFields UserFields { get; }
        void SetCurrentLine(int unaLinea);
        void Add();
    }

    public interface BPAccountReceivable
    {
        int Count { get; }
        void SetCurrentLine(int unaLinea);
        void Add();
    }

    public interface BPPaymentMethods
    {
        int Count { get; }
        UserFields UserFields { get; }
        void SetCurrentLine(int unaLinea);
        void Add();
    }

    public interface BPWithholdingTax
    {
        int Count { get; }
        UserFields UserFields { get; }
        void SetCurrentLine(int unaLinea);
        void Add();
    }

    public interface BPPaymentDates
    {
        int Count { get; }
        UserFields UserFields { get; }
        void SetCurrentLine(int unaLinea);
        void Add();
    }

    public interface BPBankAccounts
    {
        int Count { get; }
        UserFields UserFields { get; }
        void SetCurrentLine(int unaLinea);
        void Add();
    }

    public interface BPFiscalTaxID
    {
        int Count { get; }
        UserFields UserFields { get; }
        void SetCurrentLine(int unaLinea);
        void Add();
    }

    public class BusinessPartnersClass : ObjetoNegocio, BusinessPartners
    {
        internal BusinessPartnersClass(Company unaCompania) : base(unaCompania, "BusinessPartners", "CardCode")
        {
            this.ContactEmployees = new ContactEmployeesClass(this);
            this.Addresses = new BPAddressesClass(this);
            this.AccountRecivablePayables = new BPAccountReceivableClass(this);
            this.BPPaymentMethods = new BPPaymentMethodsClass(this);
            this.BPWithholdingTax = new BPWithholdingTaxClass(this);
            this.BPPaymentDates = new BPPaymentDatesClass(this);
            this.BPBankAccounts = new BPBankAccountsClass(this);
            this.FiscalTaxID = new BPFiscalTaxIDClass(this);
        }

        public string CardCode
        {
            get { return this.Leer<string>("CardCode"); }
            set { this.Escribir("CardCode", value); }
        }

        public string CardName
        {
            get { return this.Leer<string>("CardName"); }
            set { this.Escribir("CardName", value); }
        }

        public BoCardTypes CardType
        {
            get { return this.Leer<object>("CardType") == null ? BoCardTypes.cCustomer : this.Leer<BoCardTypes>("CardType"); }
            set { this.Escribir("CardType", value); }
        }

        public ContactEmployees ContactEmployees { get; private set; }
        public BPAddresses Addresses { get; private set; }
        public BPAccountReceivable AccountRecivablePayables { get; private set; }
        public BPPaymentMethods BPPaymentMethods { get; private set; }
        public BPWithholdingTax BPWithholdingTax { get; private set; }
        public BPPaymentDates BPPaymentDates { get; private set; }
        public BPBankAccounts BPBankAccounts { get; private set; }
        public BPFiscalTaxID FiscalTaxID { get; private set; }
    }

    public class ContactEmployeesClass : Lineas, ContactEmployees
    {
        internal ContactEmployeesClass(Objeto unDuenio) : base(unDuenio, "ContactEmployees")
        {
        }

        public string Name
        {
            get { return this.Leer<string>("Name"); }
            set { this.Escribir("Name", value); }
        }
    }

    public class BPAddressesClass : Lineas, BPAddresses
    {
        internal BPAddressesClass(Objeto unDuenio) : base(unDuenio, "Addresses")
        {
        }

        public string AddressName
        {
            get { return this.Leer<string>("AddressName"); }
            set { this.Escribir("AddressName", value); }
        }
    }

    public class BPAccountReceivableClass : Lineas, BPAccountReceivable
    {
        internal BPAccountReceivableClass(Objeto unDuenio) : base(unDuenio, "AccountRecivablePayables")
        {
        }
    }

    public class BPPaymentMethodsClass : Lineas, BPPaymentMethods
    {
        internal BPPaymentMethodsClass(Objeto unDuenio) : base(unDuenio, "BPPaymentMethods")
        {
        }
    }

    public class BPWithholdingTaxClass : Lineas, BPWithholdingTax
    {
        internal BPWithholdingTaxClass(Objeto unDuenio) : base(unDuenio, "BPWithholdingTax")
        {
        }
    }

    public class BPPaymentDatesClass : Lineas, BPPaymentDates
    {
        internal BPPaymentDatesClass(Objeto unDuenio) : base(unDuenio, "BPPaymentDates")
        {
        }
    }

    public class BPBankAccountsClass : Lineas, BPBankAccounts
    {
        internal BPBankAccountsClass(Objeto unDuenio) : base(unDuenio, "BPBankAccounts")
        {
        }
    }

    public class BPFiscalTaxIDClass : Lineas, BPFiscalTaxID
    {
        internal BPFiscalTaxIDClass(Objeto unDuenio) : base(unDuenio, "FiscalTaxID")
        {
        }
    }
}
