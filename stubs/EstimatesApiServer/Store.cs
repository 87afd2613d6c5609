// Stand-in: the estimates app's backend data, held in memory and seeded from EstimatesSeed.json (made-up content).
// Every row is one of 004's models, kept in a table per model type and owned by a company (0 = shared by all).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValroNix.Models;
using ValroNix.Models.Enums;

namespace EstimatesApiServer
{
    /// <summary>An answer other than 200: the status and the message the client shows.</summary>
    public sealed class ApiError : Exception
    {
        public ApiError(int status, string message) : base(message) => Status = status;

        public int Status { get; }
    }

    /// <summary>The maker and vehicle type a VIN's first three characters stand for.</summary>
    public class Wmi
    {
        public string Code { get; set; }
        public string Make { get; set; }
        public int VehicleTypeId { get; set; }
    }

    public partial class Store
    {
        sealed class Row
        {
            public int Owner;
            public BaseModel Item;
        }

        static readonly JsonSerializer CopySerializer = JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        readonly Dictionary<Type, SortedDictionary<int, Row>> _tables = new Dictionary<Type, SortedDictionary<int, Row>>();

        public readonly object Lock = new object();
        public readonly Dictionary<int, string> Passwords = new Dictionary<int, string>();
        public readonly List<AppSettingModel> AppSettings;
        public readonly List<Wmi> Wmis;
        public readonly int DefaultPlanId;
        /// <summary>What the server would have mailed, newest last; also printed on the console.</summary>
        public readonly List<string> Mails = new List<string>();
        /// <summary>Uploaded photos, signatures and rendered PDFs, served at /files/{id}.</summary>
        public readonly List<byte[]> Files = new List<byte[]>();
        public readonly Dictionary<int, List<string>> PushTokens = new Dictionary<int, List<string>>();

        public Store(string seedFile)
        {
            var seed = JObject.Parse(File.ReadAllText(seedFile));
            void Load(JObject tables, int owner)
            {
                foreach (var table in tables.Properties())
                {
                    var type = typeof(BaseModel).Assembly.GetType("ValroNix.Models." + table.Name, true);
                    foreach (var row in table.Value)
                        Put((BaseModel)row.ToObject(type), owner);
                }
            }
            Load((JObject)seed["Shared"], 0);
            foreach (var company in ((JObject)seed["Companies"]).Properties())
                Load((JObject)company.Value, int.Parse(company.Name));
            var passwords = seed["Passwords"].ToObject<Dictionary<string, string>>();
            foreach (var account in seed["Accounts"].ToObject<List<AccountModel>>())
            {
                Put(account, CompanyOf(account));
                Passwords[account.Id] = passwords[account.UserEmail];
            }
            AppSettings = seed["AppSettings"].ToObject<List<AppSettingModel>>();
            Wmis = seed["Wmi"].ToObject<List<Wmi>>();
            DefaultPlanId = (int)seed["DefaultPlanId"];
        }

        #region Tables

        SortedDictionary<int, Row> Table(Type type) =>
            _tables.TryGetValue(type, out var table) ? table : _tables[type] = new SortedDictionary<int, Row>();

        void Put(BaseModel item, int owner) => Table(item.GetType())[item.Id] = new Row { Owner = owner, Item = item };

        /// <summary>The rows the company sees: its own and the shared ones.</summary>
        public IEnumerable<T> All<T>(int company) where T : BaseModel =>
            Table(typeof(T)).Values.Where(r => r.Owner == 0 || r.Owner == company).Select(r => (T)r.Item);

        public IEnumerable<T> Everyone<T>() where T : BaseModel => Table(typeof(T)).Values.Select(r => (T)r.Item);

        public T Find<T>(int? id, int company) where T : BaseModel =>
            id != null && Table(typeof(T)).TryGetValue(id.Value, out var row) && (row.Owner == 0 || row.Owner == company) ? (T)row.Item : null;

        public T Get<T>(int? id, int company) where T : BaseModel =>
            Find<T>(id, company) ?? throw new ApiError(404, $"No {typeof(T).Name.Replace("Model", "")} {id}.");

        public T Add<T>(T item, int owner) where T : BaseModel
        {
            var table = Table(typeof(T));
            item.Id = table.Count == 0 ? 1 : table.Keys.Max() + 1;
            Put(item, owner);
            return item;
        }

        /// <summary>Puts the item in place of the stored one with its id, keeping its owner.</summary>
        public T Replace<T>(T item, int company) where T : BaseModel
        {
            Get<T>(item.Id, company);
            Table(typeof(T))[item.Id].Item = item;
            return item;
        }

        public bool Remove<T>(int id, int company) where T : BaseModel => Find<T>(id, company) != null && Table(typeof(T)).Remove(id);

        public void RemoveWhere<T>(int company, Func<T, bool> match) where T : BaseModel
        {
            foreach (var item in All<T>(company).Where(match).ToList())
                Table(typeof(T)).Remove(item.Id);
        }

        /// <summary>A copy of the value as another model: the properties of the same name, nulls left out.</summary>
        public static T Copy<T>(object value) => JObject.FromObject(value, CopySerializer).ToObject<T>();

        /// <summary>Sets the target's properties from the same-named ones of the value, nulls included.</summary>
        public static void CopyOnto(object value, object target) => JsonConvert.PopulateObject(JsonConvert.SerializeObject(value), target);

        public static IEnumerable<T> Page<T>(IEnumerable<T> items, int? page, int? pageSize) =>
            pageSize is int size && size > 0 ? items.Skip(Math.Max((page ?? 1) - 1, 0) * size).Take(size) : items;

        public string Setting(string key) => AppSettings.FirstOrDefault(s => s.Key == key)?.Value;

        #endregion

        #region Accounts

        public static int CompanyOf(AccountModel account) => account.OwnerAccountId ?? account.Id;

        public AccountModel FindAccount(string email) =>
            Everyone<AccountModel>().FirstOrDefault(a => string.Equals(a.UserEmail, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>The account a Basic "email:password" header signs in, or null.</summary>
        public AccountModel SignIn(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return null;
            string pair;
            try
            {
                pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
            var colon = pair.IndexOf(':');
            var account = colon < 0 ? null : FindAccount(pair.Substring(0, colon));
            return account != null && Passwords.TryGetValue(account.Id, out var password) && password == pair.Substring(colon + 1) ? account : null;
        }

        /// <summary>The account as the app reads it, with its subscription plan.</summary>
        public AccountModel AccountOut(AccountModel account)
        {
            var copy = Copy<AccountModel>(account);
            copy.SubscriptionPlan = Find<SubscriptionPlanModel>(account.SubscriptionPlanId, 0);
            return copy;
        }

        /// <summary>Gives the account a new random password, marks it temporary and mails it.</summary>
        public string SetTemporaryPassword(AccountModel account)
        {
            var temporary = Convert.ToHexString(RandomNumberGenerator.GetBytes(4)).ToLowerInvariant();
            Passwords[account.Id] = temporary;
            account.Status = "TemporaryPassword";
            Mail(account.UserEmail, $"Your temporary password is {temporary}");
            return temporary;
        }

        public void Mail(string to, string text)
        {
            var mail = $"[mail to {to}] {text}";
            Mails.Add(mail);
            Console.WriteLine(mail);
        }

        static double Miles(double? lat1, double? lon1, double? lat2, double? lon2)
        {
            if (lat1 == null || lon1 == null || lat2 == null || lon2 == null)
                return double.MaxValue;
            double Rad(double d) => d * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2.Value - lat1.Value) / 2), 2) +
                    Math.Cos(Rad(lat1.Value)) * Math.Cos(Rad(lat2.Value)) * Math.Pow(Math.Sin(Rad(lon2.Value - lon1.Value) / 2), 2);
            return 3958.8 * 2 * Math.Asin(Math.Sqrt(a));
        }

        #endregion

        #region Vehicles

        /// <summary>Decodes a VIN: the maker and type from its first three characters, the model year from the tenth.</summary>
        public VehicleModel DecodeVin(string vin)
        {
            vin = vin?.Trim().ToUpperInvariant();
            var wmi = vin?.Length == 17 ? Wmis.FirstOrDefault(w => vin.StartsWith(w.Code)) : null;
            if (wmi == null)
                return null;
            const string codes = "ABCDEFGHJKLMNPRSTVWXY123456789";
            var index = codes.IndexOf(vin[9]);
            int? year = null;
            if (index >= 0)
            {
                year = 1980 + index;
                while (year + 30 <= DateTime.Now.Year + 1)
                    year += 30;
            }
            var type = Find<VehicleTypeModel>(wmi.VehicleTypeId, 0);
            return new VehicleModel { VIN = vin, Make = wmi.Make, Year = year?.ToString(), VehicleTypeId = wmi.VehicleTypeId, VehicleTypeName = type?.Name };
        }

        public VehicleModel VehicleOut(int? vehicleId, int company)
        {
            var vehicle = Find<VehicleModel>(vehicleId, company);
            if (vehicle != null)
                vehicle.VehicleTypeName = Find<VehicleTypeModel>(vehicle.VehicleTypeId, 0)?.Name;
            return vehicle;
        }

        /// <summary>The catalogue's parts of the panel the app names (its full name ends with the panel's name), for a vehicle with a VIN.</summary>
        public ExternalPartsResponseModel CatalogueParts(ExternalPartsRequestModel ask)
        {
            var parts = All<PartModel>(0).Where(p => !string.IsNullOrEmpty(ask?.VIN) && (ask.PointOfImpact ?? "").EndsWith(Find<PanelModel>(p.PanelId, 0)?.Name ?? "\0"))
                .Select(p => new ExternalPart { KeyPartNumber = "P" + p.Id, PartType = RepairOperationREPLPartModel.MileRoExternalOEM, Description = p.Name, KeyList = p.Price, BodyLabor = p.LaborHours }).ToList();
            return new ExternalPartsResponseModel { Parts = parts, ESTIMATE = new List<ExternalPartsEstimate> { new ExternalPartsEstimate { CATEGORIES = new List<ExternalPartsCategory> { new ExternalPartsCategory { PARTS = parts } } } } };
        }

        public VehiclePanelModel VehiclePanelOut(VehiclePanelModel panel)
        {
            var copy = Copy<VehiclePanelModel>(panel);
            copy.Panel = Find<PanelModel>(panel.PanelId, 0);
            copy.PanelLocation = Find<PanelLocationModel>(panel.PanelLocationId, 0);
            copy.PanelSection = Find<PanelSectionModel>(panel.PanelSectionId, 0);
            copy.VehicleTypeName = Find<VehicleTypeModel>(panel.VehicleTypeId, 0)?.Name;
            // A panel takes repair operations when a rate matrix prices it.
            copy.HasOperation ??= All<RateMatrixPriceModel>(0).Any(p => p.PanelId == panel.PanelId);
            return copy;
        }

        #endregion

        #region Estimates and their totals

        public IEnumerable<EstimateModel> Estimates(AccountModel me) =>
            All<EstimateModel>(CompanyOf(me)).Where(e => e.Status != EstimateStatusType.Deleted &&
                (!me.RestrictEstimateVisibility || e.WrittenByAccountId == me.Id || TechAssigned(e.Id, me.Id, CompanyOf(me))))
            .OrderByDescending(e => e.CreatedDate).ThenByDescending(e => e.Id);

        bool TechAssigned(int estimateId, int accountId, int company) =>
            All<TechAssignmentModel>(company).Any(t => t.EstimateId == estimateId && t.AccountId == accountId);

        public IEnumerable<EstimateItemModel> Items(int estimateId, int company) =>
            All<EstimateItemModel>(company).Where(i => i.EstimateId == estimateId);

        /// <summary>The latest of a list of versions: the highest supplement, then the newest.</summary>
        static T Current<T>(IEnumerable<T> items, Func<T, int> supplement) where T : BaseModel =>
            items.OrderByDescending(supplement).ThenByDescending(i => i.Id).FirstOrDefault();

        public RepairOperationRENTARELItemModel CurrentRentarelItem(int rentarelId, int company) =>
            Current(All<RepairOperationRENTARELItemModel>(company).Where(i => i.RepairOperationRENTARELId == rentarelId), i => i.Supplement);

        public RepairOperationSUBLItemModel CurrentSublItem(int sublId, int company) =>
            Current(All<RepairOperationSUBLItemModel>(company).Where(i => i.RepairOperationSUBLId == sublId), i => i.Supplement);

        /// <summary>
        /// Prices every repair operation of the estimate from its rates and its rate matrix, then sums them into the items and
        /// the estimate; the estimate's total with tax is worked out the way an invoice of it would be.
        /// </summary>
        public EstimateModel Recalc(EstimateModel e, int company)
        {
            var matrix = Find<RateMatrixModel>(e.RateMatrixId, 0);
            double rate = e.LaborRate ?? 0, paintRate = e.PaintLaborRate ?? 0;
            var items = Items(e.Id, company).ToList();
            foreach (var item in items)
            {
                var panelId = Find<VehiclePanelModel>(item.VehiclePanelId, 0)?.PanelId;
                double rentarel = 0, add = 0, subl = 0, sublLabor = 0;
                RepairOperationRENTARELItemModel currentRentarel = null;
                if (item.RepairOperationRENTARELId is int rentarelId)
                {
                    foreach (var r in All<RepairOperationRENTARELItemModel>(company).Where(i => i.RepairOperationRENTARELId == rentarelId))
                    {
                        var price = All<RateMatrixPriceModel>(0).FirstOrDefault(p => p.RateMatrixId == e.RateMatrixId && p.PanelId == panelId &&
                            p.RateMatrixSizeId == r.RateMatrixSizeId && p.RateMatrixSeverityId == r.RateMatrixSeverityId);
                        r.RateMatrixPriceId = price?.Id;
                        r.OversizeTotalPrice = Math.Round((matrix?.OversizePrice ?? 0) * r.Oversize, 2);
                        r.TotalPriceLabor = r.IsLaborOnly ? Math.Round((r.LaborHours ?? 0) * rate, 2) : 0;
                        r.TotalPrice = RepairOperationRENTARELItemModel.TotalPriceCalc(item.TypeOfDamage is DamageType.RI or DamageType.Combo ? item.TypeOfDamage : DamageType.RENTAREL, r.IsConventionalRepair, r.IsLaborOnly, r.Price,
                            r.LaborHours, rate, r.IsPushToPaint, r.PushToPaintCost, price?.Value ?? 0, matrix?.OversizePrice, r.Oversize, r.DiscountAmount, r.DiscountPercentage);
                    }
                    currentRentarel = CurrentRentarelItem(rentarelId, company);
                    rentarel = currentRentarel?.TotalPrice ?? 0;
                    var op = Get<RepairOperationRENTARELModel>(rentarelId, company);
                    op.TotalPrice = rentarel;
                }
                if (item.RepairOperationAddId is int addId)
                {
                    // Priced as the app prices an add-on: on the panel's matrix price (not its oversize), none of a percentage when the
                    // user set the RENTAREL price, and less the RENTAREL discount percentage only on a combo (RENTAREL and repair) panel.
                    var r = currentRentarel;
                    var basePrice = Math.Max(r?.Price ?? Find<RateMatrixPriceModel>(r?.RateMatrixPriceId, 0)?.Value ?? 0, 0);
                    var discounted = item.TypeOfDamage == DamageType.Combo;
                    foreach (var a in All<RepairOperationAddOnModel>(company).Where(a => a.RepairOperationAddId == addId))
                    {
                        var addOn = Find<RateMatrixAddOnModel>(a.RateMatrixAddOnId, 0);
                        a.TotalPrice = addOn == null ? 0 : RepairOperationAddOnModel.TotalPriceCalc(addOn.Value, addOn.IsMultiplier, basePrice, addOn.MaxPanelValue, r?.Price != null,
                            discounted ? r?.DiscountAmount ?? 0 : 0, discounted ? r?.DiscountPercentage ?? 0 : 0);
                        add += a.TotalPrice ?? 0;
                    }
                    Get<RepairOperationAddModel>(addId, company).TotalPrice = add;
                }
                var repl = item.RepairOperationREPLId is int replId ? All<RepairOperationREPLPartModel>(company).Where(p => p.RepairOperationREPLId == replId).ToList() : new List<RepairOperationREPLPartModel>();
                foreach (var p in repl)
                {
                    p.TotalLaborHours = RepairOperationREPLPartModel.TotalBodyLaborHoursCalc(p.LaborHours);
                    p.TotalPaintLaborHours = RepairOperationREPLPartModel.TotalPaintLaborHoursCalc(p.PaintLaborHours);
                    p.TotalPriceLabor = RepairOperationREPLPartModel.TotalPriceLaborCalc(p.LaborHours, rate, p.Quantity);
                    p.TotalPricePaintLabor = RepairOperationREPLPartModel.TotalPricePaintLaborCalc(p.PaintLaborHours, paintRate, p.Quantity);
                    p.TotalPriceParts = RepairOperationREPLPartModel.TotalPricePartsCalc(p.Price, p.Quantity);
                    p.TotalPrice = RepairOperationREPLPartModel.TotalPriceCalc(p.Price, p.LaborHours, rate, p.PaintLaborHours ?? 0, paintRate, p.Quantity);
                }
                var ri = item.RepairOperationRIId is int riId ? All<RepairOperationRIPartModel>(company).Where(p => p.RepairOperationRIId == riId).ToList() : new List<RepairOperationRIPartModel>();
                foreach (var p in ri)
                {
                    p.TotalLaborHours = RepairOperationRIPartModel.TotalPriceLaborHours(p.LaborHours, p.Quantity);
                    p.TotalPriceLabor = RepairOperationRIPartModel.TotalPriceLaborCalc(p.LaborHours, rate, p.Quantity);
                    p.TotalPrice = RepairOperationRIPartModel.TotalPriceCalc(p.LaborHours, rate, p.Quantity);
                }
                if (item.RepairOperationSUBLId is int sublId)
                {
                    foreach (var s in All<RepairOperationSUBLItemModel>(company).Where(s => s.RepairOperationSUBLId == sublId))
                    {
                        s.TotalPriceLabor = Math.Round(s.LaborHours * rate, 2);
                        s.TotalPrice = RepairOperationSUBLItemModel.TotalPriceCalc(s.Price, s.LaborHours, rate);
                    }
                    var current = CurrentSublItem(sublId, company);
                    subl = current?.TotalPrice ?? 0;
                    sublLabor = current?.TotalPriceLabor ?? 0;
                    var op = Get<RepairOperationSUBLModel>(sublId, company);
                    op.TotalPrice = subl;
                    op.TotalPriceLabor = sublLabor;
                    op.TotalLaborHours = current?.LaborHours ?? 0;
                }
                SetOperationTotals(item, repl, ri, company);

                item.LaborRate = rate;
                item.TotalPriceRepairBodyLabor = EstimateItemModel.TotalPriceRepairBodyLaborCalc(item.TypeOfDamage, item.RepairBodyLaborHours, rate);
                item.TotalPriceRepairPaintLabor = EstimateItemModel.TotalPriceRepairPaintLaborCalc(item.TypeOfDamage, item.RepairPaintLaborHours, paintRate, item.Blend);
                item.TotalPriceRepair = EstimateItemModel.TotalPriceRepairCalc(item.TypeOfDamage, item.RepairBodyLaborHours, rate, item.RepairPaintLaborHours, paintRate, item.Blend);
                item.RepairOperationRENTARELTotalPrice = rentarel;
                item.RepairOperationAddTotalPrice = add;
                item.RepairOperationSUBLTotalPrice = subl;
                item.TotalLaborHours = Math.Round((item.RepairBodyLaborHours ?? 0) + repl.Sum(p => p.TotalLaborHours ?? 0) + ri.Sum(p => p.TotalLaborHours ?? 0), 2);
                item.TotalPaintLaborHours = Math.Round((item.RepairPaintLaborHours ?? 0) + repl.Sum(p => p.TotalPaintLaborHours ?? 0), 2);
                item.TotalPriceLabor = Math.Round(item.TotalPriceRepairBodyLabor.Value + repl.Sum(p => p.TotalPriceLabor ?? 0) + ri.Sum(p => p.TotalPriceLabor ?? 0), 2);
                item.TotalPricePaintLabor = Math.Round(item.TotalPriceRepairPaintLabor.Value + repl.Sum(p => p.TotalPricePaintLabor ?? 0), 2);
                item.TotalPriceParts = Math.Round(repl.Sum(p => p.TotalPriceParts ?? 0), 2);
                item.TotalPrice = item.NoDamage ? 0 : Math.Round(rentarel + add + subl + item.TotalPriceRepair.Value + repl.Sum(p => p.TotalPrice ?? 0) + ri.Sum(p => p.TotalPrice ?? 0), 2);
            }
            var priced = items.Where(i => !i.NoDamage).ToList();
            e.TotalLaborHours = Math.Round(priced.Sum(i => i.TotalLaborHours ?? 0), 2);
            e.TotalPaintLaborHours = Math.Round(priced.Sum(i => i.TotalPaintLaborHours ?? 0), 2);
            e.TotalPriceLabor = Math.Round(priced.Sum(i => i.TotalPriceLabor ?? 0), 2);
            e.TotalPricePaintLabor = Math.Round(priced.Sum(i => i.TotalPricePaintLabor ?? 0), 2);
            e.TotalPriceParts = Math.Round(priced.Sum(i => i.TotalPriceParts ?? 0), 2);
            e.TotalPriceRentarel = Math.Round(priced.Sum(i => (i.RepairOperationRENTARELTotalPrice ?? 0) + (i.RepairOperationAddTotalPrice ?? 0)), 2);
            e.TotalPriceSubl = Math.Round(priced.Sum(i => i.RepairOperationSUBLTotalPrice ?? 0), 2);
            var invoice = new InvoiceModel { Estimates = new List<EstimateModel> { e } };
            invoice.RefreshTotals();
            e.TotalPrice = invoice.SubtotalPrice;
            e.TotalPriceWithTax = invoice.TotalPrice;
            e.HasInvoice = InvoiceOf(e.Id, company) != null;
            return e;
        }

        void SetOperationTotals(EstimateItemModel item, List<RepairOperationREPLPartModel> repl, List<RepairOperationRIPartModel> ri, int company)
        {
            if (item.RepairOperationREPLId is int replId)
            {
                var op = Get<RepairOperationREPLModel>(replId, company);
                op.TotalLaborHours = repl.Sum(p => p.TotalLaborHours ?? 0);
                op.TotalPaintLaborHours = repl.Sum(p => p.TotalPaintLaborHours ?? 0);
                op.TotalPriceLabor = repl.Sum(p => p.TotalPriceLabor ?? 0);
                op.TotalPricePaintLabor = repl.Sum(p => p.TotalPricePaintLabor ?? 0);
                op.TotalPriceParts = repl.Sum(p => p.TotalPriceParts ?? 0);
                item.RepairOperationREPLTotalPrice = op.TotalPrice = Math.Round(repl.Sum(p => p.TotalPrice ?? 0), 2);
                item.RepairOperationREPLCount = repl.Count;
            }
            if (item.RepairOperationRIId is int riId)
            {
                var op = Get<RepairOperationRIModel>(riId, company);
                op.TotalLaborHours = ri.Sum(p => p.TotalLaborHours ?? 0);
                op.TotalPriceLabor = ri.Sum(p => p.TotalPriceLabor ?? 0);
                item.RepairOperationRITotalPrice = op.TotalPrice = Math.Round(ri.Sum(p => p.TotalPrice ?? 0), 2);
                item.RepairOperationRICount = ri.Count;
            }
            item.RepairOperationAddCount = item.RepairOperationAddId is int addId ? All<RepairOperationAddOnModel>(company).Count(a => a.RepairOperationAddId == addId) : 0;
        }

        /// <summary>The invoice (not a commission invoice, not voided) that bills the estimate, or null.</summary>
        public InvoiceModel InvoiceOf(int estimateId, int company) =>
            All<InvoiceModel>(company).FirstOrDefault(i => !i.IsVoided && i.IsInvoice && i.Estimates != null && i.Estimates.Any(e => e.Id == estimateId));

        public EstimateSummaryModel Summary(EstimateModel e, int company)
        {
            Recalc(e, company);
            var s = Copy<EstimateSummaryModel>(e);
            s.Vehicle = VehicleOut(e.VehicleId, company);
            s.PrimaryContact = Find<ContactModel>(e.PrimaryContactId, company);
            var invoice = InvoiceOf(e.Id, company);
            s.InvoiceId = invoice?.Id;
            s.InvoiceNumber = invoice?.Number;
            s.IsInvoicePaid = invoice?.IsPaid == true;
            s.PhotoCount = All<PhotoModel>(company).Count(p => p.EstimateId == e.Id);
            s.NoteCount = All<NoteModel>(company).Count(n => n.Type == NoteType.Estimate && n.EntityId == e.Id);
            s.ContactCount = All<EstimateContactModel>(company).Count(c => c.EstimateId == e.Id);
            s.SupplementDisplay = e.Supplement;
            s.ProjectName = Find<ProjectModel>(e.ProjectId, company)?.Name;
            s.SiteName = Find<SiteModel>(e.SiteId, company)?.Name;
            var items = Items(e.Id, company).ToList();
            var replIds = items.Select(i => i.RepairOperationREPLId).ToList();
            var riIds = items.Select(i => i.RepairOperationRIId).ToList();
            s.TotalReplLaborHours = All<RepairOperationREPLPartModel>(company).Where(p => replIds.Contains(p.RepairOperationREPLId)).Sum(p => p.TotalLaborHours ?? 0);
            s.TotalPartCount = All<RepairOperationREPLPartModel>(company).Where(p => replIds.Contains(p.RepairOperationREPLId)).Sum(p => p.Quantity) +
                               All<RepairOperationRIPartModel>(company).Where(p => riIds.Contains(p.RepairOperationRIId)).Sum(p => p.Quantity);
            // The RENTAREL total with its add-ons, which the estimate's menu shows as its RENTAREL line.
            s.RepairOperationRENTARELAddTotalPrice = e.TotalPriceRentarel;
            s.HasTechCommissions = All<TechCommissionModel>(company).Any(c => c.EstimateId == e.Id);
            return s;
        }

        public EstimateListSummaryModel ListSummary(EstimateModel e, int company)
        {
            var s = Summary(e, company);
            var l = Copy<EstimateListSummaryModel>(s);
            l.WrittenByAccountId = e.WrittenByAccountId;
            var writer = Find<AccountModel>(e.WrittenByAccountId, company);
            l.WrittenByAccountFirstName = writer?.FirstName;
            l.WrittenByAccountLastName = writer?.LastName;
            l.VehicleVin = s.Vehicle?.VIN;
            l.VehicleMake = s.Vehicle?.Make;
            l.VehicleModel = s.Vehicle?.Model;
            l.VehicleYear = s.Vehicle?.Year;
            l.VehicleJobNumber = s.Vehicle?.JobNumber;
            l.VehicleStock = s.Vehicle?.Stock;
            l.PrimaryContactFirstName = s.PrimaryContact?.FirstName;
            l.PrimaryContactLastName = s.PrimaryContact?.LastName;
            l.PrimaryContactCompanyName = s.PrimaryContact?.CompanyName;
            l.AssignedTechs = string.Join(", ", All<TechAssignmentModel>(company).Where(t => t.EstimateId == e.Id)
                .Select(t => AccountById(t.AccountId)).Where(a => a != null).Select(a => $"{a.FirstName} {a.LastName}"));
            l.HasPayableInvoices = All<InvoiceModel>(company).Any(i => !i.IsVoided && i.IsCommissionInvoice && i.Estimates?.Any(x => x.Id == e.Id) == true);
            return l;
        }

        /// <summary>The estimate list's filters and search, newest first, one page.</summary>
        public IEnumerable<EstimateListSummaryModel> EstimateList(AccountModel me, EstimateFilteredRequestModel r)
        {
            var company = CompanyOf(me);
            var list = Estimates(me).Select(e => ListSummary(e, company)).Where(l =>
                (r.FromDate == null || l.CreatedDate >= r.FromDate.Value.Date) &&
                (r.ToDate == null || l.CreatedDate < r.ToDate.Value.Date.AddDays(1)) &&
                (r.RepairOrderStatus == null || l.ROStatus == r.RepairOrderStatus) &&
                (r.EstimatorAccountId == null || l.WrittenByAccountId == r.EstimatorAccountId) &&
                (r.ProjectId == null || l.ProjectId == r.ProjectId) &&
                (r.SiteIds == null || r.SiteIds.Count == 0 || l.SiteId != null && r.SiteIds.Contains(l.SiteId.Value)) &&
                (!r.IsFilteringSupplement || l.Supplement > 0) &&
                (!r.TechUnassignedOnly || string.IsNullOrEmpty(l.AssignedTechs)) &&
                (r.InvoiceStatus == null ||
                 r.InvoiceStatus == InvoiceFilterStatusType.Sold && l.HasInvoice || r.InvoiceStatus == InvoiceFilterStatusType.Unsold && !l.HasInvoice ||
                 r.InvoiceStatus == InvoiceFilterStatusType.Paid && l.IsInvoicePaid || r.InvoiceStatus == InvoiceFilterStatusType.Unpaid && l.HasInvoice && !l.IsInvoicePaid) &&
                (string.IsNullOrWhiteSpace(r.SearchString) || new[]
                {
                    l.Id.ToString(), l.InvoiceNumber?.ToString(), l.VehicleVin, l.VehicleMake, l.VehicleModel, l.VehicleYear, l.VehicleJobNumber, l.VehicleStock,
                    l.PrimaryContactFirstName, l.PrimaryContactLastName, l.PrimaryContactCompanyName, l.ProjectName, l.SiteName
                }.Any(f => f != null && f.Contains(r.SearchString.Trim(), StringComparison.OrdinalIgnoreCase))));
            return list.Skip(r.Skip).Take(r.Take > 0 ? r.Take : int.MaxValue).ToList();
        }

        #endregion

        #region Invoices

        /// <summary>Bills the invoice's estimates (or its quote's) and stores it.</summary>
        public InvoiceModel CreateInvoice(InvoiceModel invoice, AccountModel me)
        {
            var company = CompanyOf(me);
            var number = invoice.Number;
            // An invoice of chosen panels (from their preview) bills the chosen work its estimates were narrowed to.
            var chosen = invoice.SelectedEstimateItems?.Count > 0 ? invoice.Estimates?.ToDictionary(e => e.Id) : null;
            PriceInvoice(invoice, me, chosen == null ? null : e => CopyOnto(Copy<EstimateTotals>(chosen[e.Id]), e));
            // The number the user gave stands, unless another invoice of the company has it.
            if (number > 0 && All<InvoiceModel>(company).Any(i => i.Number == number))
                throw new ApiError(400, "Error duplicate.");
            invoice.Number = number > 0 ? number : invoice.Number;
            Add(invoice, company);
            if (invoice.QuoteId is int q)
            {
                Get<QuoteModel>(q, company).IsInvoiced = true;
                // A quote's invoice comes back with its quote and the quote's estimates (the app mails the invoice to their contacts).
                invoice.Quote = QuoteOut(q, company);
            }
            return invoice;
        }

        /// <summary>
        /// The invoice as it would be billed now, not stored: numbers it, copies its estimates (or its quote's) as they are now,
        /// lets select narrow each copy to the chosen work, and totals it.
        /// </summary>
        public InvoiceModel PriceInvoice(InvoiceModel invoice, AccountModel me, Action<EstimateModel> select = null)
        {
            var company = CompanyOf(me);
            var owner = Get<AccountModel>(company, company);
            var ids = invoice.QuoteId is int quoteId && Get<QuoteModel>(quoteId, company) != null
                ? All<QuoteEstimateModel>(company).Where(q => q.QuoteId == quoteId).Select(q => q.EstimateId).ToList()
                : (invoice.Estimates?.Select(e => e.Id) ?? Enumerable.Empty<int>()).Concat(invoice.QuoteEstimateIds ?? new List<int>())
                    .Concat(invoice.EstimateId is int id ? new[] { id } : new int[0]).Distinct().ToList();
            if (ids.Count == 0)
                throw new ApiError(400, "An invoice needs an estimate or a quote.");
            // An invoice of one estimate names it; a quote's invoice names the quote's estimates.
            invoice.EstimateId ??= invoice.QuoteId == null && ids.Count == 1 ? ids[0] : null;
            invoice.QuoteEstimateIds = invoice.QuoteId == null ? invoice.QuoteEstimateIds : ids;
            invoice.Estimates = ids.Select(id => Copy<EstimateModel>(Recalc(Get<EstimateModel>(id, company), company))).ToList();
            foreach (var e in invoice.Estimates)
            {
                e.Site = Find<SiteModel>(e.SiteId, company);
                e.PerVehiclePrice = invoice.QuoteId is int q ? Find<QuoteModel>(q, company)?.PerVehiclePrice : null;
                select?.Invoke(e);
            }
            if (invoice.IsInvoice && invoice.Estimates.FirstOrDefault(e => InvoiceOf(e.Id, company) != null) is EstimateModel billed)
                throw new ApiError(409, $"Estimate {billed.Id} is already invoiced.");
            invoice.AccountId = company;
            invoice.Number = Math.Max(owner.InvoiceNumberSeed ?? 0, All<InvoiceModel>(company).Select(i => i.Number).DefaultIfEmpty().Max()) + 1;
            invoice.Discount ??= Find<ContactModel>(invoice.Estimates[0].PrimaryContactId, company)?.Discount;
            invoice.SentDate ??= DateTimeOffset.Now;
            invoice.DueDate ??= invoice.SentDate.Value.AddDays(owner.DaysUntilLateInvoice);
            invoice.HasLaborTax = invoice.Estimates.Any(e => e.TaxLabor == true);
            invoice.AmountPaid = null;
            invoice.IsVoided = false;
            Total(invoice);
            return invoice;
        }

        /// <summary>The totals of an estimate that its invoice bills.</summary>
        sealed class EstimateTotals
        {
            public double? TotalPriceLabor, TotalPricePaintLabor, TotalPriceParts, TotalPriceRentarel, TotalPriceSubl, TotalLaborHours, TotalPaintLaborHours;
        }

        /// <summary>Totals the invoice from its estimates; a subtotal the user set (SubtotalOverridePrice) stands for theirs.</summary>
        public static void Total(InvoiceModel invoice)
        {
            invoice.RefreshTotals();
            if (invoice.SubtotalOverridePrice is double subtotal)
            {
                invoice.SubtotalPrice = subtotal;
                invoice.TotalPrice = Math.Round(subtotal - (invoice.TotalDiscountPrice ?? 0) + (invoice.TotalTaxesPrice ?? 0), 2);
            }
        }

        /// <summary>The estimate's totals counting only the chosen operations of its chosen items (item id → choice).</summary>
        public void KeepSelected(EstimateModel e, IDictionary<int, SelectedRepairOperationsModel> chosen, int company)
        {
            double labor = 0, paint = 0, parts = 0, rentarel = 0, subl = 0, hours = 0, paintHours = 0;
            foreach (var i in Items(e.Id, company).Where(i => chosen.ContainsKey(i.Id) && !i.NoDamage))
            {
                var s = chosen[i.Id];
                rentarel += s.RepairOperationRENTARELId == null ? 0 : (i.RepairOperationRENTARELTotalPrice ?? 0) + (i.RepairOperationAddTotalPrice ?? 0);
                subl += s.RepairOperationSUBLId == null ? 0 : i.RepairOperationSUBLTotalPrice ?? 0;
                if (s.IncludeEstimateItemConventionalBody)
                {
                    labor += i.TotalPriceRepairBodyLabor ?? 0;
                    hours += i.RepairBodyLaborHours ?? 0;
                }
                if (s.IncludeEstimateItemConventionalPaint)
                {
                    paint += i.TotalPriceRepairPaintLabor ?? 0;
                    paintHours += i.RepairPaintLaborHours ?? 0;
                }
                foreach (var p in All<RepairOperationREPLPartModel>(company).Where(p => p.RepairOperationREPLId == i.RepairOperationREPLId))
                {
                    if (s.RepairOperationREPLItemIds?.Contains(p.Id) == true)
                    {
                        labor += p.TotalPriceLabor ?? 0;
                        parts += p.TotalPriceParts ?? 0;
                        hours += p.TotalLaborHours ?? 0;
                    }
                    if (s.REPLConventionalPaintPartIds?.Contains(p.Id) == true)
                    {
                        paint += p.TotalPricePaintLabor ?? 0;
                        paintHours += p.TotalPaintLaborHours ?? 0;
                    }
                }
                foreach (var p in All<RepairOperationRIPartModel>(company).Where(p => p.RepairOperationRIId == i.RepairOperationRIId && s.RepairOperationRIItemIds?.Contains(p.Id) == true))
                {
                    labor += p.TotalPriceLabor ?? 0;
                    hours += p.TotalLaborHours ?? 0;
                }
            }
            e.TotalPriceLabor = Math.Round(labor, 2);
            e.TotalPricePaintLabor = Math.Round(paint, 2);
            e.TotalPriceParts = Math.Round(parts, 2);
            e.TotalPriceRentarel = Math.Round(rentarel, 2);
            e.TotalPriceSubl = Math.Round(subl, 2);
            e.TotalLaborHours = Math.Round(hours, 2);
            e.TotalPaintLaborHours = Math.Round(paintHours, 2);
        }

        public InvoiceModel Pay(int invoiceId, double? amount, DateTimeOffset when, int company)
        {
            var invoice = Get<InvoiceModel>(invoiceId, company);
            if (invoice.IsVoided)
                throw new ApiError(400, $"Invoice {invoice.Number} is void.");
            var unpaid = invoice.AmountUnpaid ?? 0;
            if (amount != null && (amount <= 0 || amount > Math.Round(unpaid, 2)))
                throw new ApiError(400, $"A payment must be more than 0 and at most {unpaid:0.00}.");
            invoice.AmountPaid = Math.Round((invoice.AmountPaid ?? 0) + (amount ?? unpaid), 2);
            invoice.LastPaymentDate = when;
            return invoice;
        }

        public InvoiceModel Void(int invoiceId, AccountModel me)
        {
            var invoice = Get<InvoiceModel>(invoiceId, CompanyOf(me));
            invoice.IsVoided = true;
            Add(new NoteModel { Type = NoteType.InvoiceVoid, EntityId = invoice.Id, Value = $"Invoice {invoice.Number} voided.", TakenBy = $"{me.FirstName} {me.LastName}", TakenDate = DateTimeOffset.Now }, CompanyOf(me));
            if (invoice.QuoteId is int q)
                Get<QuoteModel>(q, CompanyOf(me)).IsInvoiced = false;
            return invoice;
        }

        public IEnumerable<InvoiceModel> SearchInvoices(JObject r, int company)
        {
            var status = r.Value<int?>("Status") is int s ? (InvoiceStatus?)s : null;
            string number = r.Value<string>("InvoiceNo"), project = r.Value<string>("ProjectNumber");
            int? customer = r.Value<int?>("CustomerId") ?? r.Value<int?>("CustomerContactId"), station = r.Value<int?>("StationId");
            DateTimeOffset? start = r["Start"]?.ToObject<DateTimeOffset?>(), end = r["End"]?.ToObject<DateTimeOffset?>();
            return All<InvoiceModel>(company).Where(i => i.IsInvoice &&
                (status == null || status == InvoiceStatus.All || status == InvoiceStatus.Open && i.Status != InvoiceStatusType.Voided && i.Status != InvoiceStatusType.Closed ||
                 status == InvoiceStatus.Ongoing && (i.Status == InvoiceStatusType.Open || i.Status == InvoiceStatusType.Overdue) ||
                 (status == InvoiceStatus.Paid || status == InvoiceStatus.Closed) && i.Status == InvoiceStatusType.Closed || status == InvoiceStatus.Voided && i.IsVoided) &&
                (string.IsNullOrEmpty(number) || i.Number.ToString().StartsWith(number.Trim())) &&
                (string.IsNullOrEmpty(project) || i.Estimates.Any(e => Find<ProjectModel>(e.ProjectId, company) is ProjectModel p && (p.Id.ToString() == project || p.Name == project))) &&
                (customer == null || i.Estimates.Any(e => e.PrimaryContactId == customer)) &&
                (station == null || i.Estimates.Any(e => e.SiteId == station)) &&
                (start == null || i.DueDate >= start) && (end == null || i.DueDate <= end))
                .OrderByDescending(i => i.Number);
        }

        public InvoiceSummaryModel InvoiceSummary(InvoiceModel i, int company)
        {
            var s = Copy<InvoiceSummaryModel>(i);
            s.ParentNumber = Find<InvoiceModel>(i.ParentId, company)?.Number;
            s.Contact = Find<ContactModel>(i.Estimates.FirstOrDefault()?.PrimaryContactId, company);
            s.ContactId = s.Contact?.Id;
            s.ContactCompanyName = s.Contact?.CompanyName;
            s.Vehicles = i.Estimates.Select(e => VehicleOut(e.VehicleId, company)).Where(v => v != null).ToList();
            return s;
        }

        /// <summary>A one-page PDF of the invoice: its number, dates, lines per estimate and totals.</summary>
        public byte[] InvoicePdf(InvoiceModel i, int company)
        {
            var lines = new List<string> { CompanyTitle(company), $"Invoice {i.Number}", $"Sent {i.SentDate:d}   Due {i.DueDate:d}", "" };
            foreach (var e in i.Estimates ?? new List<EstimateModel>())
            {
                var v = VehicleOut(e.VehicleId, company);
                lines.Add($"Estimate {e.Id}: {v?.Year} {v?.Make} {v?.Model} {v?.VIN}");
                lines.Add($"  Repair {e.TotalPriceRentarel + (e.FullVehiclePrice ?? 0):0.00}  Labor {e.TotalPriceLabor:0.00}  Paint {e.TotalPricePaintLabor:0.00}  Parts {e.TotalPriceParts:0.00}  Sublet {e.TotalPriceSubl:0.00}");
            }
            lines.AddRange(new[] { "", $"Subtotal {i.SubtotalPrice:0.00}", $"Discount {i.TotalDiscountPrice:0.00}", $"Tax {i.TotalTaxesPrice:0.00}",
                $"Total {i.TotalPrice:0.00}", $"Paid {i.AmountPaid ?? 0:0.00}", $"Balance {i.AmountUnpaid:0.00}", i.IsVoided ? "VOID" : "" });
            return Pdf(lines);
        }

        /// <summary>A one-page PDF of the estimate: its vehicle, customer, each panel's work and price, the totals, its signature's address, and the photos' addresses if asked.</summary>
        public byte[] EstimatePdf(EstimateModel e, bool includePhotos, int company)
        {
            Recalc(e, company);
            var v = VehicleOut(e.VehicleId, company);
            var contact = Find<ContactModel>(e.PrimaryContactId, company);
            var lines = new List<string> { CompanyTitle(company), $"Estimate {e.Id}   {e.CreatedDate:d}", $"{v?.Year} {v?.Make} {v?.Model}  VIN {v?.VIN}",
                $"Customer {contact?.FirstName} {contact?.LastName} {contact?.CompanyName}".TrimEnd(), "" };
            lines.AddRange(Items(e.Id, company).Select(i => $"{Find<PanelModel>(Find<VehiclePanelModel>(i.VehiclePanelId, 0)?.PanelId, 0)?.Name}  " +
                $"{(i.NoDamage ? "no damage" : i.TypeOfDamage.ToString())}  {i.TotalPrice:0.00}"));
            lines.AddRange(new[] { "", $"Repair {e.TotalPriceRentarel:0.00}  Labor {e.TotalPriceLabor:0.00}  Paint {e.TotalPricePaintLabor:0.00}  Parts {e.TotalPriceParts:0.00}  Sublet {e.TotalPriceSubl:0.00}",
                $"Total {e.TotalPriceWithTax:0.00}", e.SignatureUrl == null ? "" : $"Signed {e.SignatureUrl}" });
            if (includePhotos)
                lines.AddRange(All<PhotoModel>(company).Where(p => p.EstimateId == e.Id).Select(p => $"Photo {p.Name}: {p.Url}"));
            return Pdf(lines);
        }

        /// <summary>A one-page PDF of the quote (as QuoteOut gives it): each estimate's vehicle and total, and the quote's totals.</summary>
        public byte[] QuotePdf(QuoteModel q, bool includePhotos, int company)
        {
            var lines = new List<string> { CompanyTitle(company), $"Quote {q.Number}: {q.Name}", $"For {q.Contact?.FirstName} {q.Contact?.LastName} {q.Contact?.CompanyName}".TrimEnd(), "" };
            foreach (var e in q.Estimates)
            {
                var v = VehicleOut(e.VehicleId, company);
                lines.Add($"Estimate {e.Id}: {v?.Year} {v?.Make} {v?.Model} {v?.VIN}  {e.TotalPriceWithTax:0.00}");
                if (includePhotos)
                    lines.AddRange(All<PhotoModel>(company).Where(p => p.EstimateId == e.Id).Select(p => $"  Photo {p.Name}: {p.Url}"));
            }
            lines.AddRange(new[] { "", $"Vehicles {q.VehicleCount}   Per vehicle {q.PerVehiclePrice:0.00}", $"Total {q.TotalPrice:0.00}", q.SignatureUrl == null ? "" : $"Signed {q.SignatureUrl}" });
            return Pdf(lines);
        }

        string CompanyTitle(int company)
        {
            var account = Find<AccountModel>(company, company);
            return account?.CompanyName ?? $"{account?.FirstName} {account?.LastName}";
        }

        static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = new StringBuilder("BT /F1 11 Tf 50 760 Td 15 TL\n");
            foreach (var line in lines)
                text.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
            text.Append("ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>", $"<< /Length {Encoding.Latin1.GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var n = 0; n < objects.Length; n++)
            {
                offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
                pdf.Append($"{n + 1} 0 obj\n{objects[n]}\nendobj\n");
            }
            var xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }

        #endregion
    }
}
