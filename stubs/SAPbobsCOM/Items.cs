// Stand-in for SAP Business One's DI API (see Company.cs): items and their line collections.
// Each class implements exactly one interface, which declares all of its members, because the
// wrappers read and write them by reflection on that interface.
namespace SAPbobsCOM
{
    public interface Items
    {
        string ItemCode { get; set; }
        string ItemName { get; set; }
        Items_Prices PriceList { get; }
        ItemWarehouseInfo WhsInfo { get; }
        UserFields UserFields { get; }
        int Add();
        int Update();
        int Remove();
        int Cancel();
        int Close();
        bool GetByKey(string unaLlave);
    }

    public interface Items_Prices
    {
        int PriceList { get; set; }
        double Price { get; set; }
        int Count { get; }
        UserFields UserFields { get; }
        void SetCurrentLine(int unaLinea);
        void Add();
    }

    public interface ItemWarehouseInfo
    {
        string WarehouseCode { get; set; }
        ItemCycleCounts ItemCycleCount { get; }
        int Count { get; }
        UserFields UserFields { get; }
        void SetCurrentLine(int unaLinea);
        void Add();
    }

    public interface ItemCycleCounts
    {
        string CycleCode { get; set; }
        int Count { get; }
        UserFields UserFields { get; }
        void SetCurrentLine(int unaLinea);
        void Add();
    }

    /// <summary>
    /// Values are stored as set, with no length, content or required-field check, unlike the DI
    /// API, which checks an item's values when it is added or updated.
    /// </summary>
    public class ItemsClass : ObjetoNegocio, Items
    {
        private readonly Items_PricesClass precios;
        private readonly ItemWarehouseInfoClass almacenes;

        internal ItemsClass(Company unaCompania) : base(unaCompania, "Items", "ItemCode")
        {
            this.precios = new Items_PricesClass(this);
            this.almacenes = new ItemWarehouseInfoClass(this);
        }

        public string ItemCode
        {
            get { return this.Leer<string>("ItemCode"); }
            set { this.Escribir("ItemCode", value); }
        }

        public string ItemName
        {
            get { return this.Leer<string>("ItemName"); }
            set { this.Escribir("ItemName", value); }
        }

        public Items_Prices PriceList
        {
            get { return this.precios; }
        }

        public ItemWarehouseInfo WhsInfo
        {
            get { return this.almacenes; }
        }
    }

    public class Items_PricesClass : Lineas, Items_Prices
    {
        internal Items_PricesClass(Objeto unDuenio) : base(unDuenio, "PriceList")
        {
        }

        public int PriceList
        {
            get { return this.Leer<int>("PriceList"); }
            set { this.Escribir("PriceList", value); }
        }

        public double Price
        {
            get { return this.Leer<double>("Price"); }
            set { this.Escribir("Price", value); }
        }
    }

    public class ItemWarehouseInfoClass : Lineas, ItemWarehouseInfo
    {
        private readonly ItemCycleCountsClass conteos;

        internal ItemWarehouseInfoClass(Objeto unDuenio) : base(unDuenio, "WhsInfo")
        {
            this.conteos = new ItemCycleCountsClass(this);
        }

        public string WarehouseCode
        {
            get { return this.Leer<string>("WarehouseCode"); }
            set { this.Escribir("WarehouseCode", value); }
        }

        public ItemCycleCounts ItemCycleCount
        {
            get { return this.conteos; }
        }
    }

    public class ItemCycleCountsClass : Lineas, ItemCycleCounts
    {
        internal ItemCycleCountsClass(Objeto unDuenio) : base(unDuenio, "ItemCycleCount")
        {
        }

        public string CycleCode
        {
            get { return this.Leer<string>("CycleCode"); }
            set { this.Escribir("CycleCode", value); }
        }
    }
}
