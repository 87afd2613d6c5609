// Stand-in: what each route of the estimates app's backend does, one entry a route ("VERB api/Name"), over the Store.
// Arguments as ValroNix.API.Client sends them: simple values in the query string, models and lists as the JSON body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValroNix.Models;
using ValroNix.Models.Enums;

namespace EstimatesApiServer
{
    /// <summary>One request: its query, its body and the signed-in account.</summary>
    public sealed class Call
    {
        public HttpRequest Request;
        public AccountModel Me;
        public JToken Body;

        public int Co => Store.CompanyOf(Me);
        public string Name => $"{Me.FirstName} {Me.LastName}";

        public bool Has(string name) => Request.Query.ContainsKey(name);

        public T Q<T>(string name) => Has(name) ? new JValue(Request.Query[name].ToString()).ToObject<T>() : default;

        public int Id(string name) => Q<int>(name);

        public T B<T>() => Body == null || Body.Type == JTokenType.Null ? default : Body.ToObject<T>();

        public T B<T>(string property) => Body?[property] is JToken t && t.Type != JTokenType.Null ? t.ToObject<T>() : default;

        /// <summary>The model, when its data annotations hold (as the service's model binding checks them); else 400.</summary>
        public static T Valid<T>(T model)
        {
            var errors = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            if (model != null && !System.ComponentModel.DataAnnotations.Validator.TryValidateObject(model, new System.ComponentModel.DataAnnotations.ValidationContext(model), errors, true))
                throw new ApiError(400, string.Join(" ", errors.Select(e => e.ErrorMessage)));
            return model;
        }

        public string Link(string path) => $"{Request.Scheme}://{Request.Host}/{path}";

        public static JToken Parse(string text) =>
            string.IsNullOrWhiteSpace(text) ? null : JToken.ReadFrom(new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None });
    }

    public partial class Store
    {
        /// <summary>The routes that answer without signing in.</summary>
        public static readonly string[] Anonymous = { "POST AddAccount", "POST ResetPassword", "POST LoginGoogle", "POST LoginFacebook" };

        /// <summary>Stores a new account: the owner of a new company on the default plan, or a user of the company it names.</summary>
        AccountModel NewAccount(AccountModel account)
        {
            var owner = AccountById(account.OwnerAccountId);
            account.OwnerAccountId = owner?.Id;
            account.IsOwner = owner == null;
            account.AccountRole = owner == null ? AccountRoleType.AccountOwner : AccountRoleType.AccountUser;
            account.CompanyName ??= owner?.CompanyName;
            account.SubscriptionPlanId = owner?.SubscriptionPlanId ?? DefaultPlanId;
            account.IsTrial = owner?.IsTrial ?? true;
            account.Available = true;
            var id = Everyone<AccountModel>().Select(a => a.Id).DefaultIfEmpty().Max() + 1;
            account.Id = id;
            Put(account, owner?.Id ?? id);
            return account;
        }

        static EstimateModel NewEstimate(Call c, VehicleModel vehicle, int? projectId, int? siteId)
        {
            var me = c.Me;
            return new EstimateModel
            {
                Vehicle = vehicle, ProjectId = projectId, SiteId = siteId, Status = EstimateStatusType.Open, RateMatrixId = me.RateMatrixId,
                LaborRate = me.LaborRate, PaintLaborRate = me.PaintLaborRate, TaxRate = me.TaxRate, TaxRateLabor = me.TaxRateLabor, TaxLabor = me.TaxLabor, PMRate = me.PMRate,
                // The techs' commissions by amount, as the app's tech assignment sets them.
                CommissionType = CommissionType.Tech
            };
        }

        /// <summary>Stores a new estimate of the signed-in company, within its plan's monthly estimate limit.</summary>
        EstimateSummaryModel AddEstimate(Call c, EstimateModel e)
        {
            var owner = Get<AccountModel>(c.Co, c.Co);
            var limit = Find<SubscriptionPlanModel>(owner.SubscriptionPlanId, 0)?.MonthlyFreeEstimatesLimit;
            var now = DateTimeOffset.Now;
            if (limit != null && All<EstimateModel>(c.Co).Count(x => x.CreatedDate.Year == now.Year && x.CreatedDate.Month == now.Month) >= limit)
                throw new ApiError(403, $"Your plan allows {limit} estimates a month.");
            e.AccountId = c.Co;
            e.WrittenByAccountId = c.Me.Id;
            e.CreatedDate = e.UpdatedDate = now;
            e.IsLocked = false;
            e.SignatureUrl = null;
            Add(e, c.Co);
            Attach(e, c.Co);
            return Summary(e, c.Co);
        }

        /// <summary>Stores the vehicle and primary contact sent inside an estimate and keeps only their ids on it.</summary>
        void Attach(EstimateModel e, int company)
        {
            if (e.Vehicle != null)
                e.VehicleId = (e.Vehicle.Id == 0 ? Add(e.Vehicle, company) : Replace(e.Vehicle, company)).Id;
            if (e.PrimaryContact != null)
                e.PrimaryContactId = (e.PrimaryContact.Id == 0 ? Add(e.PrimaryContact, company) : Replace(e.PrimaryContact, company)).Id;
            e.Vehicle = null;
            e.PrimaryContact = null;
            e.Site = null;
        }

        EstimateModel Estimate(Call c) => Get<EstimateModel>(c.Id("estimateId"), c.Co);

        EstimateItemModel Item(Call c)
        {
            var item = Get<EstimateItemModel>(c.Id("estimateItemId"), c.Co);
            return item.EstimateId == c.Id("estimateId") ? item : throw new ApiError(404, $"Estimate {c.Id("estimateId")} has no item {item.Id}.");
        }

        /// <summary>Prices the estimate again after a change to one of its operations and answers the changed row.</summary>
        T Priced<T>(Call c, T changed)
        {
            Recalc(Estimate(c), c.Co);
            return changed;
        }

        T AddChild<T>(Call c, T child) where T : BaseModel => Priced(c, Add(child, c.Co));

        T ReplaceChild<T>(Call c, T child) where T : BaseModel => Priced(c, Replace(child, c.Co));

        PhotoModel PhotoOut(PhotoModel p, int company)
        {
            p.EstimatePhotoCategories = p.EstimatePhotoCategories?.Select(pc => Find<EstimatePhotoCategoryModel>(pc.Id, 0) is EstimatePhotoCategoryModel cat
                ? new EstimatePhotoCategoryModel { Id = cat.Id, EstimateId = p.EstimateId, Name = cat.Name, Required = cat.Required, Amount = cat.Amount } : pc).ToList();
            p.VehiclePanel = p.VehiclePanelId is int vp && Find<VehiclePanelModel>(vp, 0) is VehiclePanelModel panel ? VehiclePanelOut(panel) : null;
            return p;
        }

        /// <summary>Stores the photo's images as files and points its addresses at them; empty images clear them.</summary>
        PhotoModel SetImages(Call c, PhotoModel p, byte[] original, byte[] markedUp)
        {
            string Save(byte[] bytes) => bytes == null || bytes.Length == 0 ? null : c.Link($"files/{AddFile(bytes)}");
            p.OriginalUrl = Save(original);
            p.Url = p.LargeUri = p.MediumUri = p.SmallUri = p.ThumbnailUrl = Save(markedUp) ?? p.OriginalUrl;
            p.EstimatePhotoId = p.Id;
            return p;
        }

        public int AddFile(byte[] bytes)
        {
            Files.Add(bytes);
            return Files.Count;
        }

        IEnumerable<EstimateSummaryModel> Summaries(IEnumerable<EstimateModel> estimates, int company) => estimates.Select(e => Summary(e, company)).ToList();

        ProjectModel ProjectOut(ProjectModel p, Call c)
        {
            p.SitesCount = All<SiteModel>(c.Co).Count(s => s.ProjectId == p.Id);
            p.HasUsers = All<ProjectSiteAccountModel>(c.Co).Any(a => a.ProjectId == p.Id);
            p.CurrentUserRole = Role(c, p.Id, null);
            return p;
        }

        ProjectSiteRoleType Role(Call c, int projectId, int? siteId)
        {
            if (Find<ProjectModel>(projectId, c.Co)?.AccountId == c.Me.Id)
                return ProjectSiteRoleType.Owner;
            return All<ProjectSiteAccountModel>(c.Co).FirstOrDefault(a => a.ProjectId == projectId && a.AccountId == c.Me.Id && (siteId == null || a.SiteId == siteId))?.ProjectSiteRole
                   ?? ProjectSiteRoleType.None;
        }

        ProjectSiteAccountModel SiteAccountOut(ProjectSiteAccountModel a, int company)
        {
            a.Account = AccountById(a.AccountId);
            a.Site = Find<SiteModel>(a.SiteId, company);
            a.Sites = All<ProjectSiteAccountModel>(company).Where(x => x.ProjectId == a.ProjectId && x.AccountId == a.AccountId)
                .Select(x => Find<SiteModel>(x.SiteId, company)?.Name).Where(n => n != null).ToList();
            return a;
        }

        InviteProjectSiteAccountModel Invite(Call c, int projectId, InviteProjectSiteAccountModel invite)
        {
            Get<ProjectModel>(projectId, c.Co);
            var account = FindAccount(invite.Email);
            if (account == null)
            {
                account = NewAccount(new AccountModel { FirstName = invite.FirstName, LastName = invite.LastName, UserEmail = invite.Email.Trim(), CellPhone = invite.CellPhone });
                SetTemporaryPassword(account);
            }
            RemoveWhere<ProjectSiteAccountModel>(c.Co, a => a.ProjectId == projectId && a.AccountId == account.Id);
            var sites = invite.SiteAccountInvites?.Count > 0 ? invite.SiteAccountInvites
                : (invite.SiteIds ?? new List<int>()).Select(id => new SiteAccountInviteModel { SiteId = id }).DefaultIfEmpty(new SiteAccountInviteModel()).ToList();
            ProjectSiteAccountModel first = null;
            foreach (var site in sites)
            {
                var row = Copy<ProjectSiteAccountModel>(site);
                row.ProjectId = projectId;
                row.AccountId = account.Id;
                row.ProjectSiteRole = invite.ProjectSiteRole;
                row.InviteNotes = invite.InviteNotes;
                row.InviteStatus = invite.InviteStatus == 0 ? InviteStatusType.Pending : invite.InviteStatus;
                row.InviterName = c.Name;
                row.DateSent = DateTimeOffset.Now;
                first ??= Add(row, c.Co);
                if (row != first)
                    Add(row, c.Co);
            }
            Mail(account.UserEmail, $"{c.Name} invites you to the project {Find<ProjectModel>(projectId, c.Co).Name}.");
            invite.ProjectSiteAccountId = first.Id;
            return InviteOut(c, projectId, account.Id);
        }

        InviteProjectSiteAccountModel InviteOut(Call c, int projectId, int accountId)
        {
            var rows = All<ProjectSiteAccountModel>(c.Co).Where(a => a.ProjectId == projectId && a.AccountId == accountId).ToList();
            var account = AccountById(accountId) ?? throw new ApiError(404, $"No account {accountId}.");
            if (rows.Count == 0)
                throw new ApiError(404, $"{account.UserEmail} is not on project {projectId}.");
            return new InviteProjectSiteAccountModel
            {
                ProjectSiteAccountId = rows[0].Id, FirstName = account.FirstName, LastName = account.LastName, Email = account.UserEmail, CellPhone = account.CellPhone,
                ProjectSiteRole = rows[0].ProjectSiteRole, InviteNotes = rows[0].InviteNotes, ResponseNotes = rows[0].ResponseNotes, InviteStatus = rows[0].InviteStatus,
                SiteIds = rows.Where(r => r.SiteId != null).Select(r => r.SiteId.Value).ToList(),
                SiteAccountInvites = rows.Select(r => { var s = Copy<SiteAccountInviteModel>(r); s.SiteName = Find<SiteModel>(r.SiteId, c.Co)?.Name; return s; }).ToList(),
                IsProjectOwner = Find<ProjectModel>(projectId, c.Co)?.AccountId == accountId
            };
        }

        bool PayInFull(Call c, int id)
        {
            Pay(id, null, DateTimeOffset.Now, c.Co);
            return true;
        }

        static double? TechRate(ProjectSiteAccountModel a, int vehicleTypeId) => vehicleTypeId switch
        {
            2 => a?.TechRateSuv, 3 => a?.TechRateTruck, 4 => a?.TechRateVan, _ => a?.TechRateCar
        };

        static bool TechRateIsPercent(ProjectSiteAccountModel a, int vehicleTypeId) => vehicleTypeId switch
        {
            2 => a?.IsTechRateSuvPercent == true, 3 => a?.IsTechRateTruckPercent == true, 4 => a?.IsTechRateVanPercent == true, _ => a?.IsTechRateCarPercent == true
        };

        IList<TechCommissionModel> SaveCommissions(Call c, List<TechCommissionModel> commissions, bool add)
        {
            foreach (var commission in commissions)
            {
                Get<EstimateModel>(commission.EstimateId, c.Co);
                _ = AccountById(commission.AccountId) ?? throw new ApiError(404, $"No account {commission.AccountId}.");
                commission.Account = null;
                commission.Estimate = null;
                if (add && commission.Id == 0)
                    Add(commission, c.Co);
                else
                    Replace(commission, c.Co);
                if (!TechAssigned(commission.EstimateId, commission.AccountId, c.Co))
                    Add(new TechAssignmentModel { AccountId = commission.AccountId, EstimateId = commission.EstimateId, TechAssignmentRENTARELModels = new List<TechAssignmentRENTARELModel>(),
                        TechAssignmentREPLModels = new List<TechAssignmentREPLModel>(), TechAssignmentRIModels = new List<TechAssignmentRIModel>() }, c.Co);
            }
            return commissions;
        }

        /// <summary>
        /// POST LoginGoogle and POST LoginFacebook always answer 400 here. The app's client uses
        /// these routes to sign in through Google or Facebook, so that sign-in cannot be done
        /// against this server.
        /// </summary>
        public Dictionary<string, Func<Call, object>> Routes() => new Dictionary<string, Func<Call, object>>
        {
            // Account, sign-in and settings
            ["GET Login"] = c => AccountOut(c.Me),
            ["POST LoginGoogle"] = c => throw new ApiError(400, "Google sign-in is not available on this server."),
            ["POST LoginFacebook"] = c => throw new ApiError(400, "Facebook sign-in is not available on this server."),
            ["POST AddAccount"] = c =>
            {
                var m = c.B<AccountAddModel>();
                if (string.IsNullOrWhiteSpace(m?.Email) || string.IsNullOrWhiteSpace(m.FirstName) || string.IsNullOrWhiteSpace(m.LastName))
                    throw new ApiError(400, "First name, last name and email are required.");
                if (FindAccount(m.Email) != null)
                    throw new ApiError(409, $"{m.Email.Trim()} already has an account.");
                var account = Copy<AccountModel>(m);
                account.UserEmail = m.Email.Trim();
                NewAccount(account);
                if (string.IsNullOrEmpty(m.Password))
                    return SetTemporaryPassword(account);
                return Passwords[account.Id] = m.Password;
            },
            ["PUT ChangePassword"] = c =>
            {
                var m = c.B<ChangePasswordModel>();
                if (m?.OldPassword != Passwords[c.Me.Id])
                    throw new ApiError(400, "The current password is not correct.");
                if (string.IsNullOrEmpty(m.NewPassword))
                    throw new ApiError(400, "The new password is empty.");
                Passwords[c.Me.Id] = m.NewPassword;
                c.Me.Status = null;
                return true;
            },
            ["POST ResetPassword"] = c =>
            {
                var account = FindAccount(c.B<ResetPasswordModel>()?.UserName) ?? throw new ApiError(404, "No account has that email.");
                SetTemporaryPassword(account);
                return true;
            },
            ["PUT UpdateAccount"] = c => { CopyOnto(Call.Valid(c.B<AccountUpdateModel>()), c.Me); return true; },
            ["PUT UpdateAccountSettings"] = c => { CopyOnto(c.B<AccountSettingsModel>(), c.Me); return true; },
            ["PUT UpdateAccountCreditCard"] = c =>
            {
                var card = c.B<AccountCreditCardModel>();
                var digits = new string((card?.CardNumber ?? "").Where(char.IsDigit).ToArray());
                if (digits.Length < 12 || card.IsExpired)
                    throw new ApiError(400, "The card number or expiry date is not valid.");
                // No payment service is called here. Any card with at least 12 digits that is not
                // expired is accepted. The customer id and card token are built from the account
                // id, the card type and the last four digits, not issued by a payment provider.
                c.Me.BrainTreeCustomerId ??= $"C-{c.Me.Id}";
                c.Me.BrainTreeCreditCardToken = $"{card.CardType}-{digits.Substring(digits.Length - 4)}";
                return true;
            },
            ["POST AddAccountInvite"] = c =>
            {
                var m = c.B<AccountInviteModel>();
                if (FindAccount(m.Email) != null)
                    throw new ApiError(409, $"{m.Email} already has an account.");
                SetTemporaryPassword(NewAccount(new AccountModel { FirstName = m.FirstName, LastName = m.LastName, UserEmail = m.Email.Trim(), OwnerAccountId = c.Co }));
                return true;
            },
            ["GET GetAccountsWithinRadius"] = c =>
            {
                var p = Get<ProjectModel>(c.Id("projectId"), c.Co);
                return Everyone<AccountModel>().Where(a => a.Available && Miles(p.Latitude, p.Longitude, a.Latitude, a.Longitude) <= p.Radius).ToList();
            },
            ["GET SearchRentarelUsers"] = c =>
            {
                var term = c.Q<string>("searchTerm")?.Trim() ?? "";
                return Everyone<AccountModel>().Where(a => new[] { a.FirstName, a.LastName, $"{a.FirstName} {a.LastName}", a.UserEmail, a.CompanyName }
                    .Any(f => f != null && f.Contains(term, StringComparison.OrdinalIgnoreCase))).ToList();
            },
            ["GET GetEstimateOwnerAccount"] = c => Get<AccountModel>(Estimate(c).AccountId, c.Co),
            ["GET GetDistinctEstimators"] = c => Estimates(c.Me).Select(e => e.WrittenByAccountId).Distinct().Select(id => Find<AccountModel>(id, c.Co)).Where(a => a != null).ToList(),
            ["GET GetAppSettings"] = c => AppSettings,
            ["GET VersionUpdateAvailable"] = c =>
                Version.TryParse(Setting("LatestAppVersion"), out var latest) && Version.TryParse(c.Q<string>("version")?.Split(' ')[0], out var version) && latest > version,
            ["POST RegisterPushNotification"] = c =>
            {
                var tokens = PushTokens.TryGetValue(c.Me.Id, out var list) ? list : PushTokens[c.Me.Id] = new List<string>();
                if (!tokens.Contains(c.Q<string>("token")))
                    tokens.Add(c.Q<string>("token"));
                return true;
            },
            ["GET GetUserClassifications"] = c => All<UserClassificationModel>(c.Co).ToList(),

            // Estimates
            ["GET GetEstimate"] = c => Summary(Estimate(c), c.Co),
            ["POST AddEstimate"] = c =>
            {
                // A new estimate starts with the user's rates; what the app sends stands over them, but for a commission type it
                // leaves unset (0: its map of an estimate has none) and Tax labor (a plain bool there, always sent as false).
                var e = NewEstimate(c, null, null, null);
                var (commissionType, taxLabor) = (e.CommissionType, e.TaxLabor);
                CopySerializer.Populate((c.B<EstimateModel>() == null ? throw new ApiError(400, "No estimate sent.") : c.Body).CreateReader(), e);
                e.CommissionType = e.CommissionType == 0 ? commissionType : e.CommissionType;
                e.TaxLabor = taxLabor;
                return AddEstimate(c, e);
            },
            ["POST AddEstimateFromVin"] = c =>
            {
                var vin = c.Q<string>("vin");
                var vehicle = DecodeVin(vin) ?? new VehicleModel { VIN = vin?.Trim().ToUpperInvariant() };
                return AddEstimate(c, NewEstimate(c, vehicle, c.Q<int?>("projectId") is int p && p > 0 ? p : null, c.Q<int?>("siteId") is int s && s > 0 ? s : null));
            },
            ["PUT UpdateEstimate"] = c =>
            {
                var sent = c.B<EstimateModel>();
                var e = Get<EstimateModel>(sent.Id, c.Co);
                var kept = Copy<EstimateModel>(e);
                CopyOnto(sent, e);
                e.AccountId = kept.AccountId;
                e.WrittenByAccountId = kept.WrittenByAccountId;
                e.CreatedDate = kept.CreatedDate;
                e.SignatureUrl = kept.SignatureUrl;
                e.InsuranceId = sent.InsuranceId ?? kept.InsuranceId;
                e.UpdatedDate = DateTimeOffset.Now;
                Attach(e, c.Co);
                return Summary(e, c.Co);
            },
            ["PUT UpdateEstimateSettings"] = c =>
            {
                var e = Estimate(c);
                CopyOnto(c.B<EstimateSettingsModel>(), e);
                return Summary(e, c.Co);
            },
            ["PUT UpdateEstimateROStatus"] = c =>
            {
                var e = Estimate(c);
                e.ROStatus = c.Q<ROStatusType>("roStatus");
                return Summary(e, c.Co);
            },
            ["PUT UpdateEstimateCommissionType"] = c =>
            {
                var e = Estimate(c);
                e.CommissionType = c.Q<CommissionType>("commissionType");
                e.PaymentType = c.Q<PaymentType>("paymentType");
                return Summary(e, c.Co);
            },
            ["PUT UpdateEstimates"] = c => c.B<List<int>>().Select(id => Find<EstimateModel>(id, c.Co)).Where(e => e != null).Select(e =>
            {
                e.CommissionType = c.Q<CommissionType>("commissionType");
                e.PaymentType = c.Q<PaymentType>("paymentType");
                return e.Id;
            }).ToList(),
            ["PUT UpdateEstimateFullVehiclePrice"] = c => Estimate(c).FullVehiclePrice = c.Q<double?>("fullVehiclePrice"),
            ["PUT ToggleEstimateLocked"] = c =>
            {
                var e = Estimate(c);
                e.IsLocked = !e.IsLocked;
                return Summary(e, c.Co);
            },
            ["DELETE DeleteEstimate"] = c =>
            {
                var e = Estimate(c);
                if (InvoiceOf(e.Id, c.Co) != null)
                    throw new ApiError(409, $"Estimate {e.Id} is invoiced.");
                e.Status = EstimateStatusType.Deleted;
                return true;
            },
            ["GET EstimateExistsAsync"] = c => Estimates(c.Me).Any(e => string.Equals(Find<VehicleModel>(e.VehicleId, c.Co)?.VIN, c.Q<string>("vin")?.Trim(), StringComparison.OrdinalIgnoreCase)),
            ["PUT AssignProjectSiteToEstimate"] = c =>
            {
                var e = Estimate(c);
                var site = Get<SiteModel>(c.Id("siteId"), c.Co);
                if (site.ProjectId != Get<ProjectModel>(c.Id("projectId"), c.Co).Id)
                    throw new ApiError(400, $"Site {site.Id} is not on project {c.Id("projectId")}.");
                e.ProjectId = site.ProjectId;
                e.SiteId = site.Id;
                return Summary(e, c.Co);
            },
            ["PUT UnassignProjectSiteFromEstimate"] = c =>
            {
                var e = Estimate(c);
                e.ProjectId = e.SiteId = null;
                return true;
            },
            ["GET GetEstimatesByQuote"] = c =>
                Summaries(All<QuoteEstimateModel>(c.Co).Where(q => q.QuoteId == c.Id("quoteId")).Select(q => Find<EstimateModel>(q.EstimateId, c.Co)).Where(e => e != null), c.Co),
            ["GET GetOwnedEstimates"] = c => Summaries(Estimates(c.Me).Where(e => e.WrittenByAccountId == c.Me.Id).Skip(c.Id("skip")).Take(c.Id("take")), c.Co),
            ["GET GetEstimatesForQuotes"] = c => Summaries(Estimates(c.Me)
                .Where(e => InvoiceOf(e.Id, c.Co) == null && !All<QuoteEstimateModel>(c.Co).Any(q => q.EstimateId == e.Id)).Skip(c.Id("skip")).Take(c.Id("take")), c.Co),
            ["GET GetTechEstimates"] = c => Summaries(Estimates(c.Me).Where(e => TechAssigned(e.Id, c.Me.Id, c.Co)), c.Co),
            ["POST GetEstimatesForList"] = c => EstimateList(c.Me, c.B<EstimateFilteredRequestModel>() ?? new EstimateFilteredRequestModel()),
            ["POST EmailEstimate"] = c =>
            {
                var e = Estimate(c);
                var to = c.B<List<string>>() ?? new List<string>();
                foreach (var address in to)
                    Mail(address, $"Estimate {e.Id} from {c.Name}, total {Recalc(e, c.Co).TotalPriceWithTax:0.00}.");
                return Add(new NoteModel { Type = NoteType.EmailEstimateLog, EntityId = e.Id, Value = $"Emailed to {string.Join(", ", to)}.", TakenBy = c.Name, TakenDate = DateTimeOffset.Now }, c.Co);
            },
            ["POST WorkFileSubmit"] = c =>
            {
                var e = Estimate(c);
                Add(new NoteModel { Type = NoteType.EmailLog, EntityId = e.Id, Value = $"Work file submitted as {(ValroNix.Models.Enums.EstimateMileRoExportType)c.Id("exportType")}.", TakenBy = c.Name, TakenDate = DateTimeOffset.Now }, c.Co);
                return true;
            },
            ["POST WorkFileSubmitEmail"] = c =>
            {
                var e = Estimate(c);
                var contacts = (c.B<List<int>>() ?? new List<int>()).Select(id => Get<ContactModel>(id, c.Co)).ToList();
                foreach (var contact in contacts)
                    Mail(contact.Email, $"Work file of estimate {e.Id} ({(ValroNix.Models.Enums.EstimateMileRoExportType)c.Id("exportType")}).");
                Add(new NoteModel { Type = NoteType.EmailLog, EntityId = e.Id, Value = $"Work file emailed to {string.Join(", ", contacts.Select(x => x.Email))}.", TakenBy = c.Name, TakenDate = DateTimeOffset.Now }, c.Co);
                return true;
            },
            ["GET GetInsurance"] = c => Find<InsuranceModel>(Estimate(c).InsuranceId, c.Co),
            ["POST AddInsurance"] = c =>
            {
                var e = Estimate(c);
                var insurance = Add(c.B<InsuranceModel>(), c.Co);
                e.InsuranceId = insurance.Id;
                return insurance;
            },
            ["PUT UpdateInsurance"] = c =>
            {
                var insurance = c.B<InsuranceModel>();
                insurance.Id = Estimate(c).InsuranceId ?? throw new ApiError(404, $"Estimate {c.Id("estimateId")} has no insurance.");
                return Replace(insurance, c.Co);
            },
            ["GET GetEstimateReport"] = c => EstimatePdf(Estimate(c), c.Q<bool>("includePhotos"), c.Co),

            // Estimate items
            ["GET GetEstimateItems"] = c => Items(Recalc(Estimate(c), c.Co).Id, c.Co).Select(i => ItemOut(i, c.Co)).ToList(),
            ["GET GetEstimateItem"] = c =>
            {
                var item = Get<EstimateItemModel>(c.Id("estimateItemId"), c.Co);
                Recalc(Get<EstimateModel>(item.EstimateId, c.Co), c.Co);
                return ItemOut(item, c.Co);
            },
            ["GET GetLatestEstimateItem"] = c => Current(Items(Recalc(Estimate(c), c.Co).Id, c.Co).Where(i => i.VehiclePanelId == c.Id("vehiclePanelId")), i => i.Supplement) is EstimateItemModel item
                ? ItemOut(item, c.Co) : null,
            ["POST AddEstimateItem"] = c =>
            {
                var e = Estimate(c);
                var panel = Get<VehiclePanelModel>(c.Id("vehiclePanelId"), c.Co);
                return ItemOut(AddChild(c, new EstimateItemModel { EstimateId = e.Id, VehiclePanelId = panel.Id, Supplement = e.Supplement }), c.Co);
            },
            ["PUT SetEstimateItemNoDamage"] = c =>
            {
                Item(c).NoDamage = c.Q<bool>("noDamage");
                return Priced(c, true);
            },
            ["PUT SetEstimateItemRepairHours"] = c =>
            {
                var item = Item(c);
                item.RepairBodyLaborHours = c.Q<double?>("repairBodyLaborHours");
                item.RepairPaintLaborHours = c.Q<double?>("repairPaintLaborHours");
                item.Blend = c.Q<bool>("blend");
                item.TypeOfDamage = (DamageType)c.Id("typeOfDamage");
                return ItemOut(Priced(c, item), c.Co);
            },
            ["PUT ClearEstimateItemOperations"] = c =>
            {
                var item = Item(c);
                RemoveWhere<RepairOperationRENTARELItemModel>(c.Co, x => x.RepairOperationRENTARELId == item.RepairOperationRENTARELId);
                RemoveWhere<RepairOperationAddOnModel>(c.Co, x => x.RepairOperationAddId == item.RepairOperationAddId);
                RemoveWhere<RepairOperationREPLPartModel>(c.Co, x => x.RepairOperationREPLId == item.RepairOperationREPLId);
                RemoveWhere<RepairOperationRIPartModel>(c.Co, x => x.RepairOperationRIId == item.RepairOperationRIId);
                RemoveWhere<RepairOperationSUBLItemModel>(c.Co, x => x.RepairOperationSUBLId == item.RepairOperationSUBLId);
                Remove<RepairOperationRENTARELModel>(item.RepairOperationRENTARELId ?? 0, c.Co);
                Remove<RepairOperationAddModel>(item.RepairOperationAddId ?? 0, c.Co);
                Remove<RepairOperationREPLModel>(item.RepairOperationREPLId ?? 0, c.Co);
                Remove<RepairOperationRIModel>(item.RepairOperationRIId ?? 0, c.Co);
                Remove<RepairOperationSUBLModel>(item.RepairOperationSUBLId ?? 0, c.Co);
                item.RepairOperationRENTARELId = item.RepairOperationAddId = item.RepairOperationREPLId = item.RepairOperationRIId = item.RepairOperationSUBLId = null;
                item.RepairOperationREPLTotalPrice = item.RepairOperationRITotalPrice = null;
                item.RepairOperationREPLCount = item.RepairOperationRICount = 0;
                return Priced(c, true);
            },

            // Notes
            // Email_Search asks for every mail log of the estimate: its e-mails and its work-file mails.
            ["GET GetNotes"] = c => All<NoteModel>(c.Co).Where(n => (n.Type == c.Q<NoteType>("noteType")
                || c.Q<NoteType>("noteType") == NoteType.Email_Search && (n.Type == NoteType.EmailEstimateLog || n.Type == NoteType.EmailLog))
                && n.EntityId == c.Id("entityId")).OrderByDescending(n => n.TakenDate).ToList(),
            ["POST AddNote"] = c =>
            {
                var note = c.B<NoteModel>();
                if (note.EntityId == 0)
                    note.EntityId = c.Id("estimateId");
                note.TakenBy ??= c.Name;
                if (note.TakenDate == default)
                    note.TakenDate = DateTimeOffset.Now;
                return Add(note, c.Co);
            },

            // Photos and signatures
            ["GET GetPhotosStandard"] = c => All<PhotoModel>(c.Co).Where(p => p.EstimateId == c.Id("estimateId") && p.VehiclePanelId == null && p.RelatedDamage == null).Select(p => PhotoOut(p, c.Co)).ToList(),
            ["GET GetPhotosRelatedDamage"] = c => All<PhotoModel>(c.Co).Where(p => p.EstimateId == c.Id("estimateId") && p.RelatedDamage == true).Select(p => PhotoOut(p, c.Co)).ToList(),
            ["GET GetPhotosUnrelatedDamage"] = c => All<PhotoModel>(c.Co).Where(p => p.EstimateId == c.Id("estimateId") && p.RelatedDamage == false).Select(p => PhotoOut(p, c.Co)).ToList(),
            ["GET GetPhotosPanels"] = c => All<PhotoModel>(c.Co).Where(p => p.EstimateId == c.Id("estimateId") && p.VehiclePanelId != null).Select(p => PhotoOut(p, c.Co)).ToList(),
            ["GET GetPhoto"] = c => PhotoOut(Get<PhotoModel>(c.Id("photoId"), c.Co), c.Co),
            ["POST AddPhoto"] = c =>
            {
                var photo = c.B<PhotoModel>("photo") ?? throw new ApiError(400, "No photo sent.");
                Get<EstimateModel>(photo.EstimateId, c.Co);
                photo.Name = c.Q<string>("photoName") ?? photo.Name;
                photo.DateTaken ??= DateTimeOffset.Now;
                photo.Bytes = photo.ThumbnailBytes = null;
                Add(photo, c.Co);
                return PhotoOut(SetImages(c, photo, c.B<byte[]>("originalPhoto"), c.B<byte[]>("markedUpPhoto")), c.Co);
            },
            ["PUT UpdatePhoto"] = c =>
            {
                var photo = Get<PhotoModel>(c.Id("photoId"), c.Co);
                photo.Name = c.Q<string>("photoName") ?? photo.Name;
                return PhotoOut(SetImages(c, photo, c.B<byte[]>("originalPhoto"), c.B<byte[]>("markedUpPhoto")), c.Co);
            },
            ["PUT SetPhotoRelatedDamage"] = c =>
            {
                var photo = Get<PhotoModel>(c.Id("photoId"), c.Co);
                photo.RelatedDamage = c.Q<bool?>("relatedDamage");
                return PhotoOut(photo, c.Co);
            },
            ["DELETE DeletePhoto"] = c => Remove<PhotoModel>(c.Id("photoId"), c.Co),
            ["POST AddSignature"] = c => Estimate(c).SignatureUrl = c.Link($"files/{AddFile(c.B<byte[]>())}"),
            ["DELETE DeleteSignature"] = c =>
            {
                var e = Estimate(c);
                var had = e.SignatureUrl != null;
                e.SignatureUrl = null;
                return had;
            },
            ["POST AddSignatureToQuote"] = c => Get<QuoteModel>(c.Id("quoteId"), c.Co).SignatureUrl = c.Link($"files/{AddFile(c.B<byte[]>())}"),

            // Contacts
            ["GET GetContact"] = c => Get<ContactModel>(c.Id("contactId"), c.Co),
            ["GET GetContacts"] = c => All<ContactModel>(c.Co).Where(x => !x.IsOneTime).OrderBy(x => x.LastName).ToList(),
            ["GET GetAccountOrOwnerContacts"] = c => All<ContactModel>(c.Co).OrderBy(x => x.LastName).ToList(),
            ["POST AddContact"] = c => Add(Call.Valid(c.B<ContactModel>()), c.Co),
            ["PUT UpdateContact"] = c => Replace(Call.Valid(c.B<ContactModel>()), c.Co),
            ["POST SaveContact"] = c => Call.Valid(c.B<ContactModel>()) is var m && m.Id == 0 ? Add(m, c.Co) : Replace(m, c.Co),
            ["DELETE DeleteContact"] = c =>
            {
                var id = c.Id("contactId");
                RemoveWhere<EstimateContactModel>(c.Co, x => x.ContactId == id);
                RemoveWhere<ProjectSiteContactModel>(c.Co, x => x.ContactId == id);
                foreach (var e in All<EstimateModel>(c.Co).Where(e => e.PrimaryContactId == id))
                    e.PrimaryContactId = null;
                return Remove<ContactModel>(id, c.Co);
            },
            ["GET GetContactTypes"] = c => All<ContactTypeModel>(c.Co).ToList(),
            ["GET GetEstimateContacts"] = c => All<EstimateContactModel>(c.Co).Where(x => x.EstimateId == c.Id("estimateId")).Select(x =>
            {
                x.Contact = Find<ContactModel>(x.ContactId, c.Co);
                return x;
            }).ToList(),
            ["POST AddEstimateContact"] = c =>
            {
                var m = c.B<EstimateContactModel>();
                var e = Get<EstimateModel>(m.EstimateId, c.Co);
                if (m.Contact != null && m.Contact.Id == 0)
                    m.ContactId = Add(m.Contact, c.Co).Id;
                m.Contact = Get<ContactModel>(m.ContactId, c.Co);
                if (m.IsPrimary || e.PrimaryContactId == null)
                {
                    foreach (var other in All<EstimateContactModel>(c.Co).Where(x => x.EstimateId == e.Id))
                        other.IsPrimary = false;
                    m.IsPrimary = true;
                    e.PrimaryContactId = m.ContactId;
                }
                return Add(m, c.Co);
            },
            ["PUT UpdateEstimateContact"] = c =>
            {
                var m = c.B<EstimateContactModel>();
                if (m.Contact != null && m.Contact.Id > 0)
                    Replace(m.Contact, c.Co);
                if (m.IsPrimary)
                    Get<EstimateModel>(m.EstimateId, c.Co).PrimaryContactId = m.ContactId;
                return Replace(m, c.Co);
            },
            ["DELETE DeleteEstimateContact"] = c =>
            {
                var m = Get<EstimateContactModel>(c.Id("estimateContactId"), c.Co);
                var e = Find<EstimateModel>(m.EstimateId, c.Co);
                if (e?.PrimaryContactId == m.ContactId && m.IsPrimary)
                    e.PrimaryContactId = null;
                return Remove<EstimateContactModel>(m.Id, c.Co);
            },
            ["GET GetProjectSiteContacts"] = c => All<ProjectSiteContactModel>(c.Co).Where(x => x.ProjectId == c.Id("projectId") && x.SiteId == c.Id("siteId")).Select(x =>
            {
                x.Contact = Find<ContactModel>(x.ContactId, c.Co);
                return x;
            }).ToList(),
            ["POST AddProjectSiteContact"] = c =>
            {
                var m = c.B<ProjectSiteContactModel>();
                if (m.Contact != null && m.Contact.Id == 0)
                    m.ContactId = Add(m.Contact, c.Co).Id;
                m.Contact = Get<ContactModel>(m.ContactId, c.Co);
                m.Project = null;
                m.Site = null;
                Get<SiteModel>(m.SiteId, c.Co);
                return Add(m, c.Co);
            },
            ["DELETE DeleteProjectSiteContact"] = c =>
            {
                var before = All<ProjectSiteContactModel>(c.Co).Count();
                RemoveWhere<ProjectSiteContactModel>(c.Co, x => x.ProjectId == c.Id("projectId") && x.SiteId == c.Id("siteId") && x.ContactId == c.Id("contactId"));
                return All<ProjectSiteContactModel>(c.Co).Count() < before;
            },

            // Projects, sites and their users
            ["GET GetProjects"] = c => All<ProjectModel>(c.Co).Select(p => ProjectOut(p, c)).ToList(),
            ["GET GetProject"] = c => ProjectOut(Get<ProjectModel>(c.Id("projectId"), c.Co), c),
            ["POST AddProject"] = c =>
            {
                var p = c.B<ProjectModel>();
                p.AccountId = c.Me.Id;
                return ProjectOut(Add(p, c.Co), c);
            },
            ["PUT UpdateProject"] = c =>
            {
                var p = c.B<ProjectModel>();
                p.AccountId = Get<ProjectModel>(p.Id, c.Co).AccountId;
                return ProjectOut(Replace(p, c.Co), c);
            },
            ["DELETE DeleteProject"] = c =>
            {
                var id = c.Id("projectId");
                if (All<EstimateModel>(c.Co).Any(e => e.ProjectId == id && e.Status != EstimateStatusType.Deleted))
                    throw new ApiError(409, $"Project {id} has estimates.");
                RemoveWhere<SiteModel>(c.Co, s => s.ProjectId == id);
                RemoveWhere<ProjectSiteAccountModel>(c.Co, s => s.ProjectId == id);
                RemoveWhere<ProjectSiteContactModel>(c.Co, s => s.ProjectId == id);
                return Remove<ProjectModel>(id, c.Co);
            },
            ["GET GetSite"] = c => Get<SiteModel>(c.Id("siteId"), c.Co),
            ["GET GetSites"] = c => All<SiteModel>(c.Co).Where(s => s.ProjectId == c.Id("projectId")).Select(s => { s.CurrentUserRole = Role(c, s.ProjectId, s.Id); return s; }).ToList(),
            ["POST AddSite"] = c =>
            {
                var s = c.B<SiteModel>();
                Get<ProjectModel>(s.ProjectId, c.Co);
                return Add(s, c.Co);
            },
            ["PUT UpdateSite"] = c => Replace(c.B<SiteModel>(), c.Co),
            ["DELETE DeleteSite"] = c =>
            {
                var id = c.Id("siteId");
                if (All<EstimateModel>(c.Co).Any(e => e.SiteId == id && e.Status != EstimateStatusType.Deleted))
                    throw new ApiError(409, $"Site {id} has estimates.");
                RemoveWhere<ProjectSiteAccountModel>(c.Co, s => s.SiteId == id);
                RemoveWhere<ProjectSiteContactModel>(c.Co, s => s.SiteId == id);
                return Remove<SiteModel>(id, c.Co);
            },
            ["GET GetIsSiteManager"] = c => Role(c, c.Id("projectId"), null) == ProjectSiteRoleType.Owner ||
                All<ProjectSiteAccountModel>(c.Co).Any(a => a.ProjectId == c.Id("projectId") && a.AccountId == c.Me.Id && a.IsSiteManager && (!c.Has("siteId") || a.SiteId == c.Id("siteId"))),
            ["GET GetProjectRole"] = c => Role(c, c.Id("projectId"), null),
            ["GET GetProjectSiteRole"] = c => Role(c, c.Id("projectId"), c.Id("siteId")),
            ["GET GetProjectAccounts"] = c => All<ProjectSiteAccountModel>(c.Co).Where(a => a.ProjectId == c.Id("projectId")).GroupBy(a => a.AccountId).Select(g => SiteAccountOut(g.First(), c.Co)).ToList(),
            ["GET GetProjectSiteAccounts"] = c => All<ProjectSiteAccountModel>(c.Co).Where(a => a.ProjectId == c.Id("projectId") && a.SiteId == c.Id("siteId")).Select(a => SiteAccountOut(a, c.Co)).ToList(),
            ["GET GetProjectSiteAccountsByInviteStatus"] = c => Everyone<ProjectSiteAccountModel>()
                .Where(a => a.AccountId == c.Me.Id && a.InviteStatus == c.Q<InviteStatusType>("inviteStatus")).Select(a =>
                {
                    a.Project = Everyone<ProjectModel>().FirstOrDefault(p => p.Id == a.ProjectId);
                    a.Site = Everyone<SiteModel>().FirstOrDefault(s => s.Id == a.SiteId);
                    return a;
                }).ToList(),
            ["PUT UpdateProjectSiteAccount"] = c =>
            {
                var m = c.B<ProjectSiteAccountModel>();
                var row = Everyone<ProjectSiteAccountModel>().FirstOrDefault(a => a.Id == m.Id) ?? throw new ApiError(404, $"No project site account {m.Id}.");
                if (row.AccountId != c.Me.Id && Find<ProjectModel>(row.ProjectId, c.Co) == null)
                    throw new ApiError(404, $"No project site account {m.Id}.");
                m.Account = null;
                m.Project = null;
                m.Site = null;
                CopyOnto(m, row);
                return row;
            },
            ["DELETE DeleteProjectSiteAccount"] = c =>
            {
                var before = All<ProjectSiteAccountModel>(c.Co).Count();
                RemoveWhere<ProjectSiteAccountModel>(c.Co, a => a.ProjectId == c.Id("projectId") && a.SiteId == c.Id("siteId") && a.AccountId == c.Id("accountId"));
                return All<ProjectSiteAccountModel>(c.Co).Count() < before;
            },
            ["DELETE DeleteProjectAccount"] = c =>
            {
                var before = All<ProjectSiteAccountModel>(c.Co).Count();
                RemoveWhere<ProjectSiteAccountModel>(c.Co, a => a.ProjectId == c.Id("projectId") && a.AccountId == c.Id("accountId"));
                return All<ProjectSiteAccountModel>(c.Co).Count() < before;
            },
            ["GET GetInviteProjectSiteAccount"] = c => InviteOut(c, c.Id("projectId"), c.Id("accountId")),
            ["POST AddInviteProjectSiteAccount"] = c => Invite(c, c.Id("projectId"), c.B<InviteProjectSiteAccountModel>()),
            ["PUT UpdateInviteProjectSiteAccount"] = c => Invite(c, c.Id("projectId"), c.B<InviteProjectSiteAccountModel>()),
            ["GET GetProjectsAsync"] = c =>
            {
                var start = c.Q<string>("projectNumberStartsWith") ?? "";
                var projects = All<ProjectModel>(c.Co).Where(p => p.Id.ToString().StartsWith(start) || p.Name.StartsWith(start, StringComparison.OrdinalIgnoreCase));
                projects = c.Q<int?>("projectSort") == 1 ? projects.OrderBy(p => p.Name) : projects.OrderBy(p => p.Id);
                return Page(projects, c.Q<int?>("projectPage"), c.Q<int?>("projectPageSize")).Select(p => ProjectOut(p, c)).ToList();
            },
            ["GET GetProjectByProjectNumberAsync"] = c => All<ProjectModel>(c.Co).FirstOrDefault(p => p.Id.ToString() == c.Q<string>("projectNumber") || p.Name == c.Q<string>("projectNumber"))
                                                         ?? throw new ApiError(404, $"No project {c.Q<string>("projectNumber")}."),
            ["GET GetSiteBySiteIdAsync"] = c => All<SiteModel>(c.Co).FirstOrDefault(s => s.Id.ToString() == c.Q<string>("siteNumber") || s.Name == c.Q<string>("siteNumber"))
                                               ?? throw new ApiError(404, $"No site {c.Q<string>("siteNumber")}."),
            ["GET GetSitesAsync"] = c =>
            {
                string start = c.Q<string>("siteNumberStartsWith") ?? "", name = c.Q<string>("siteName");
                var sites = All<SiteModel>(c.Co).Where(s => (s.Id.ToString().StartsWith(start) || s.Name.StartsWith(start, StringComparison.OrdinalIgnoreCase)) &&
                    (c.Q<int?>("projectId") == null || s.ProjectId == c.Q<int?>("projectId")) && (name == null || s.Name.Contains(name, StringComparison.OrdinalIgnoreCase)));
                sites = c.Q<int?>("sort") == 1 ? sites.OrderBy(s => s.Name) : sites.OrderBy(s => s.Id);
                return Page(sites, c.Id("page"), c.Id("pageSize")).ToList();
            },
            ["POST SearchProjectSiteAccounts"] = c =>
            {
                string site = c.B<string>("SiteNumber"), code = c.B<string>("EmployeeCode");
                var rows = All<ProjectSiteAccountModel>(c.Co).Where(a => (c.B<int?>("ProjectId") == null || a.ProjectId == c.B<int?>("ProjectId")) &&
                    (site == null || Find<SiteModel>(a.SiteId, c.Co) is SiteModel s && (s.Id.ToString() == site || s.Name == site)) &&
                    (code == null || Find<AccountModel>(a.AccountId, c.Co)?.UserId == code));
                return Page(rows, c.B<int>("Page"), c.B<int>("PageSize")).Select(a => SiteAccountOut(a, c.Co)).ToList();
            },

            // Techs and commissions
            ["GET GetTechs"] = c => All<AccountModel>(c.Co).Where(a => CompanyOf(a) == c.Co).ToList(),
            ["GET GetTechsForEstimate"] = c =>
            {
                var e = Estimate(c);
                var vehicleType = Find<VehicleModel>(e.VehicleId, c.Co)?.VehicleTypeId ?? 1;
                var onSite = All<ProjectSiteAccountModel>(c.Co).Where(x => e.SiteId != null && x.ProjectId == e.ProjectId && x.SiteId == e.SiteId).Select(x => AccountById(x.AccountId));
                return All<AccountModel>(c.Co).Where(a => CompanyOf(a) == c.Co).Union(onSite.Where(a => a != null)).Select(a =>
                {
                    var site = All<ProjectSiteAccountModel>(c.Co).FirstOrDefault(x => x.AccountId == a.Id && x.ProjectId == e.ProjectId && x.SiteId == e.SiteId);
                    return new EstimateTechModel
                    {
                        AccountId = a.Id, FirstName = a.FirstName, LastName = a.LastName, EmailAddress = a.UserEmail, CellPhone = a.CellPhone, OtherPhone = a.OtherPhone,
                        IsAssigned = TechAssigned(e.Id, a.Id, c.Co), TechRate = TechRate(site, vehicleType) ?? a.CommissionPercent,
                        IsTechRatePercent = site == null ? a.CommissionPercent != null : TechRateIsPercent(site, vehicleType), ProjectSiteRoleType = site?.ProjectSiteRole
                    };
                }).ToList();
            },
            ["GET GetTechAssignmentsByEstimate"] = c => All<TechAssignmentModel>(c.Co).Where(t => t.EstimateId == c.Id("estimateId")).Select(t =>
            {
                t.Account = AccountById(t.AccountId);
                return t;
            }).ToList(),
            ["GET GetTechAssignmentsByEstimateAndAccount"] = c => All<TechAssignmentModel>(c.Co).Where(t => t.EstimateId == c.Id("estimateId") && t.AccountId == c.Id("accountId")).ToList(),
            ["GET GetTechCommissionsByEstimate"] = c => All<TechCommissionModel>(c.Co).Where(t => t.EstimateId == c.Id("estimateId")).Select(t =>
            {
                t.Account = AccountById(t.AccountId);
                return t;
            }).ToList(),
            ["POST PostAllTechCommissions"] = c => SaveCommissions(c, c.B<List<TechCommissionModel>>(), true),
            ["PUT PutAllTechCommissions"] = c => SaveCommissions(c, c.B<List<TechCommissionModel>>(), false),
            ["DELETE DeleteTechCommission"] = c => Remove<TechCommissionModel>(c.Id("id"), c.Co),
            ["DELETE DeleteTechCommissionAndTechAssignmentsByEstimate"] = c =>
            {
                var id = Estimate(c).Id;
                RemoveWhere<TechCommissionModel>(c.Co, t => t.EstimateId == id);
                RemoveWhere<TechAssignmentModel>(c.Co, t => t.EstimateId == id);
                return true;
            },
            ["GET GetTechCommissionsAsync"] = c => All<TechCommissionModel>(c.Co).Where(t => (c.Me.Id == c.Co || t.AccountId == c.Me.Id) &&
                Find<EstimateModel>(t.EstimateId, c.Co) is EstimateModel e && (c.Q<DateTimeOffset?>("startDate") == null || e.CreatedDate >= c.Q<DateTimeOffset?>("startDate")) &&
                (c.Q<DateTimeOffset?>("endDate") == null || e.CreatedDate <= c.Q<DateTimeOffset?>("endDate"))).ToList(),

            // Invoices, payables and quotes
            ["POST AddInvoice"] = c => CreateInvoice(c.B<InvoiceModel>(), c.Me),
            ["POST AddInvoices"] = c => c.B<List<InvoiceModel>>().Select(i => CreateInvoice(i, c.Me)).ToList(),
            ["PUT UpdateInvoice"] = c =>
            {
                var sent = c.B<InvoiceModel>();
                var invoice = Get<InvoiceModel>(sent.Id, c.Co);
                if (invoice.IsVoided)
                    throw new ApiError(400, $"Invoice {invoice.Number} is void.");
                invoice.Discount = sent.Discount;
                invoice.DueDate = sent.DueDate ?? invoice.DueDate;
                invoice.SentDate = sent.SentDate ?? invoice.SentDate;
                invoice.SubtotalOverridePrice = sent.SubtotalOverridePrice;
                invoice.PriceOverrideRentarelAdjustment = sent.PriceOverrideRentarelAdjustment;
                Total(invoice);
                return invoice;
            },
            ["POST GetInvoicePdfPreview"] = c =>
            {
                var invoice = c.B<InvoiceModel>();
                // Estimates narrowed to chosen panels (by their preview) stay as sent.
                if (invoice.Estimates == null || !(invoice.SelectedEstimateItems?.Count > 0))
                    invoice.Estimates = (invoice.Estimates?.Select(e => e.Id) ?? new[] { invoice.EstimateId ?? 0 }).Concat(invoice.QuoteEstimateIds ?? new List<int>())
                    .Concat(invoice.QuoteId is int q ? All<QuoteEstimateModel>(c.Co).Where(x => x.QuoteId == q).Select(x => x.EstimateId) : new int[0])
                    .Where(id => id > 0).Distinct().Select(id => Copy<EstimateModel>(Recalc(Get<EstimateModel>(id, c.Co), c.Co))).ToList();
                Total(invoice);
                var pdf = InvoicePdf(invoice, c.Co);
                return new InvoicePreview { PDF = pdf, RemotePath = c.Link($"files/{AddFile(pdf)}") };
            },
            ["POST GetInvoiceSummaries"] = c => (c.B<List<int>>() ?? new List<int>()).Select(id => InvoiceSummary(Get<InvoiceModel>(id, c.Co), c.Co)).ToList(),
            ["GET PreviewInvoiceFromEstimate"] = c => PriceInvoice(new InvoiceModel { EstimateId = Estimate(c).Id }, c.Me),
            ["POST PreviewInvoiceFromEstimateItems"] = c =>
            {
                var chosen = c.B<Dictionary<int, SelectedRepairOperationsModel>>() ?? new Dictionary<int, SelectedRepairOperationsModel>();
                var items = chosen.Keys.Select(id => Get<EstimateItemModel>(id, c.Co)).ToList();
                var invoice = PriceInvoice(new InvoiceModel { Estimates = items.Select(i => new EstimateModel { Id = i.EstimateId }).ToList() }, c.Me, e => KeepSelected(e, chosen, c.Co));
                invoice.SelectedEstimateItems = items;
                return invoice;
            },
            ["GET PreviewInvoiceFromQuote"] = c => PriceInvoice(new InvoiceModel { QuoteId = Get<QuoteModel>(c.Id("quoteId"), c.Co).Id }, c.Me),
            ["POST PreviewInvoicesFromEstimates"] = c =>
            {
                Get<QuoteModel>(c.Id("quoteId"), c.Co);
                var invoices = (c.B<List<int>>() ?? new List<int>()).Select(id => PriceInvoice(new InvoiceModel { EstimateId = id, Discount = c.Q<double?>("discount") }, c.Me)).ToList();
                for (var n = 1; n < invoices.Count; n++)
                    invoices[n].Number += n;
                return invoices;
            },
            ["POST EmailInvoice"] = c =>
            {
                var invoice = Get<InvoiceModel>(c.Id("invoiceId"), c.Co);
                return MailAll(c, NoteType.InvoiceEmailLog, invoice.Id, $"Invoice {invoice.Number} from {c.Name}, total {invoice.TotalPrice:0.00}: {c.Link($"files/{AddFile(InvoicePdf(invoice, c.Co))}")}");
            },
            ["POST PayInvoiceInFull"] = c => PayInFull(c, c.Id("id")),
            ["POST PayInvoiceInPart"] = c => Pay(c.Id("id"), c.Q<double>("amount"), c.Q<DateTimeOffset?>("paymentDate") ?? DateTimeOffset.Now, c.Co),
            ["POST PayInvoicesInFull"] = c => c.B<List<int>>().Count(id => PayInFull(c, id)),
            ["POST PayPayableInFull"] = c =>
            {
                var payable = Everyone<InvoiceModel>().FirstOrDefault(i => i.Id == c.Id("id") && i.PayingAccountId == c.Co) ?? throw new ApiError(404, $"No payable {c.Id("id")}.");
                Pay(payable.Id, null, DateTimeOffset.Now, payable.AccountId);
                return true;
            },
            ["POST VoidInvoice"] = c => Void(c.Id("id"), c.Me).IsVoided,
            ["GET GetInvoiceAsync"] = c => Get<InvoiceModel>(c.Id("invoiceId"), c.Co),
            ["GET GetAllInvoicesByQuoteAsync"] = c => All<InvoiceModel>(c.Co).Where(i => i.QuoteId == c.Id("quoteId")).ToList(),
            ["POST SearchInvoiceSummariesAsync"] = c =>
            {
                var found = SearchInvoices((JObject)c.Body, c.Co).ToList();
                var summary = new PagedSummaryInvoice
                {
                    TotalCount = found.Count,
                    OpenInvoiceTotalPrice = Math.Round(found.Where(i => i.Status == InvoiceStatusType.Open || i.Status == InvoiceStatusType.Overdue).Sum(i => i.AmountUnpaid ?? 0), 2),
                    LateInvoiceTotalPrice = Math.Round(found.Where(i => i.Status == InvoiceStatusType.Overdue).Sum(i => i.AmountUnpaid ?? 0), 2)
                };
                return new PagedResultModel<PagedSummaryInvoice, InvoiceSummaryModel>(summary,
                    Page(found, c.B<int>("Page"), c.B<int>("PageSize")).Select(i => InvoiceSummary(i, c.Co)).ToList());
            },
            ["POST SearchInvoicesAsync"] = c => Page(SearchInvoices((JObject)c.Body, c.Co), c.B<int>("Page"), c.B<int>("PageSize")).ToList(),
            ["POST PayInvoiceInFullAsync"] = c => Pay(c.Id("invoiceId"), null, DateTimeOffset.Now, c.Co),
            ["POST PayInvoiceInPartAsync"] = c =>
            {
                var invoice = Get<InvoiceModel>(c.Id("invoiceId"), c.Co);
                if (c.B<bool>("AddInterestCharge") && invoice.Status == InvoiceStatusType.Overdue && double.TryParse(Setting("InvoiceInterestRate"),
                        System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var interest))
                    invoice.TotalPrice = Math.Round((invoice.TotalPrice ?? 0) + (invoice.AmountUnpaid ?? 0) * interest, 2);
                return Pay(invoice.Id, (double)c.B<decimal>("Amount"), DateTimeOffset.Now, c.Co);
            },
            ["POST VoidInvoiceAsync"] = c => Void(c.Id("invoiceId"), c.Me),
            ["GET GetInvoicePreviewAsync"] = c =>
            {
                var pdf = InvoicePdf(Get<InvoiceModel>(c.Id("invoiceId"), c.Co), c.Co);
                return new InvoicePreview { PDF = pdf, RemotePath = c.Link($"files/{AddFile(pdf)}") };
            },
            ["GET DownloadInvoicePdf"] = c =>
            {
                var invoice = Get<InvoiceModel>(c.Id("invoiceId"), c.Co);
                return invoice.PdfUrl = c.Link($"files/{AddFile(InvoicePdf(invoice, c.Co))}");
            },
            ["POST GetPayablesAsync"] = c => Page(Everyone<InvoiceModel>().Where(i => i.PayingAccountId == c.Co).OrderByDescending(i => i.Number), c.B<int?>("Page"), c.B<int?>("PageSize"))
                .Select(i =>
                {
                    var p = Copy<PayableModel>(i);
                    p.PdfUrl = i.PdfUrl ??= c.Link($"files/{AddFile(InvoicePdf(i, i.AccountId))}");
                    p.PayingAccountId = c.Co;
                    p.ReceivingAccountId = i.AccountId;
                    var receiving = Everyone<AccountModel>().FirstOrDefault(a => a.Id == i.AccountId);
                    p.ReceivingAccountFirstName = receiving?.FirstName;
                    p.ReceivingAccountLastName = receiving?.LastName;
                    p.ParentInvoiceId = i.ParentId;
                    p.EstimateId = i.Estimates.FirstOrDefault()?.Id ?? 0;
                    p.CreatedDate = i.SentDate ?? DateTimeOffset.Now;
                    return p;
                }).ToList(),
            ["POST SearchQuotesSummariesAsync"] = c =>
            {
                var project = c.B<string>("ProjectNumber");
                var quotes = All<QuoteModel>(c.Co).Where(q => project == null || All<QuoteEstimateModel>(c.Co).Any(x => x.QuoteId == q.Id &&
                    Find<EstimateModel>(x.EstimateId, c.Co) is EstimateModel e && Find<ProjectModel>(e.ProjectId, c.Co) is ProjectModel p && (p.Id.ToString() == project || p.Name == project)));
                return Page(quotes.OrderByDescending(q => q.Number), c.B<int>("Page"), c.B<int>("PageSize")).Select(q =>
                {
                    var s = Copy<QuoteSummaryModel>(QuoteOut(q.Id, c.Co));
                    s.VehicleDisplays = QuoteOut(q.Id, c.Co).Estimates.Select(e => VehicleOut(e.VehicleId, c.Co)).Where(v => v != null).Select(v => $"{v.Year} {v.Make} {v.Model}".Trim()).ToList();
                    s.VehicleDisplay = string.Join(", ", s.VehicleDisplays);
                    return s;
                }).ToList();
            },
            ["GET GetQuoteAsync"] = c => QuoteOut(c.Id("id"), c.Co),
            ["GET GetDraftQuoteAsync"] = c => QuoteOut(c.Id("id"), c.Co),
            ["POST AddQuote"] = c => SaveQuote(c, c.B<QuoteModel>() ?? throw new ApiError(400, "No quote sent."), true),
            ["PUT UpdateQuote"] = c => SaveQuote(c, c.B<QuoteModel>() ?? throw new ApiError(400, "No quote sent."), false),
            ["GET GetQuoteReport"] = c => QuotePdf(QuoteOut(c.Id("quoteId"), c.Co), c.Q<bool>("includePhotos"), c.Co),
            ["POST EmailQuote"] = c =>
            {
                var quote = QuoteOut(c.Id("quoteId"), c.Co);
                return MailAll(c, NoteType.QuoteEmailLog, quote.Id, $"Quote {quote.Number} from {c.Name}, total {quote.TotalPrice:0.00}: {c.Link($"files/{AddFile(QuotePdf(quote, false, c.Co))}")}");
            },

            // Vehicles and panels
            ["GET GetVehicle"] = c => c.Has("vin")
                ? All<VehicleModel>(c.Co).LastOrDefault(v => string.Equals(v.VIN, c.Q<string>("vin")?.Trim(), StringComparison.OrdinalIgnoreCase)) ?? throw new ApiError(404, $"No vehicle {c.Q<string>("vin")}.")
                : VehicleOut(Get<VehicleModel>(c.Id("vehicleId"), c.Co).Id, c.Co),
            ["GET GetVehicleByScan"] = c => DecodeVin(c.Q<string>("vin")) is VehicleModel v
                ? All<VehicleModel>(c.Co).LastOrDefault(x => x.VIN == v.VIN) ?? v
                : throw new ApiError(404, $"The VIN {c.Q<string>("vin")} could not be decoded."),
            ["POST AddVehicle"] = c => Add(c.B<VehicleModel>(), c.Co),
            ["PUT UpdateVehicle"] = c => Replace(c.B<VehicleModel>(), c.Co),
            ["GET GetVehicleColors"] = c => All<ColorModel>(c.Co).ToList(),
            ["GET GetAllVehicleColorMapList"] = c => All<ColorModel>(c.Co).ToList(),
            ["GET GetVehicleMakes"] = c => All<VehicleMakeModel>(c.Co).OrderBy(m => m.Name).ToList(),
            ["GET GetVehicleModelsByMake"] = c => All<VehicleModelModel>(c.Co).Where(m => m.VehicleMakeId == c.Id("vehicleMakeId")).OrderBy(m => m.Name).ToList(),
            ["GET GetVehicleModelsByMakeName"] = c => All<VehicleModelModel>(c.Co)
                .Where(m => string.Equals(Find<VehicleMakeModel>(m.VehicleMakeId, 0)?.Name, c.Q<string>("vehicleMake")?.Trim(), StringComparison.OrdinalIgnoreCase)).OrderBy(m => m.Name).ToList(),
            ["GET GetVehicleTypes"] = c => All<VehicleTypeModel>(c.Co).ToList(),
            ["GET GetVehiclePanels"] = c => All<VehiclePanelModel>(c.Co).Where(p => p.VehicleTypeId == c.Id("vehicleTypeId")).OrderBy(p => p.Order).Select(VehiclePanelOut).ToList(),
            ["GET GetPanelParts"] = c => All<PartModel>(c.Co).Where(p => p.PanelId == c.Id("panelId")).ToList(),

            // Rate matrices
            ["GET GetRateMatrix"] = c => RateMatrixOut(Get<RateMatrixModel>(c.Id("rateMatrixId"), c.Co)),
            ["GET GetRateMatrices"] = c => All<RateMatrixModel>(c.Co).Where(m => !m.IsSoftDeleted).Select(RateMatrixOut).ToList(),
            ["GET GetRateMatrixAddOns"] = c => All<RateMatrixAddOnModel>(c.Co).Where(x => x.RateMatrixId == c.Id("rateMatrixId") && !x.IsSoftDeleted).ToList(),
            ["GET GetRateMatrixSeverities"] = c => All<RateMatrixSeverityModel>(c.Co).Where(x => x.RateMatrixId == c.Id("rateMatrixId")).OrderBy(x => x.Min).ToList(),
            ["GET GetRateMatrixSizes"] = c => All<RateMatrixSizeModel>(c.Co).Where(x => x.RateMatrixId == c.Id("rateMatrixId")).ToList(),
            ["GET GetRateMatrixPrices"] = c => All<RateMatrixPriceModel>(c.Co).Where(x => x.RateMatrixId == c.Id("rateMatrixId") && x.PanelId == c.Id("panelId")).ToList(),

            // Repair operations of an estimate item
            ["GET GetRepairOperationAdd"] = c => AddOut(OpId(Item(c).RepairOperationAddId, c, "repairOperationAddId"), c),
            ["POST AddRepairOperationAdd"] = c =>
            {
                var item = Item(c);
                item.RepairOperationAddId ??= Add(new RepairOperationAddModel(), c.Co).Id;
                return AddOut(item.RepairOperationAddId.Value, c);
            },
            ["DELETE DeleteRepairOperationAdd"] = c =>
            {
                var item = Item(c);
                var id = c.Id("repairOperationAddId");
                if (item.RepairOperationAddId != id)
                    return false;
                RemoveWhere<RepairOperationAddOnModel>(c.Co, a => a.RepairOperationAddId == id);
                item.RepairOperationAddId = null;
                return Priced(c, Remove<RepairOperationAddModel>(id, c.Co));
            },
            ["POST AddRepairOperationAddOn"] = c =>
            {
                var addOn = c.B<RepairOperationAddOnModel>();
                addOn.RepairOperationAddId = AddOut(OpId(Item(c).RepairOperationAddId, c, "repairOperationAddId"), c).Id;
                addOn.RateMatrixAddOn = Get<RateMatrixAddOnModel>(addOn.RateMatrixAddOnId, c.Co);
                return AddChild(c, addOn);
            },
            ["DELETE DeleteRepairOperationAddOn"] = c => Priced(c, Find<RepairOperationAddOnModel>(c.Id("addOnId"), c.Co)?.RepairOperationAddId == c.Id("repairOperationAddId") &&
                                                                 Remove<RepairOperationAddOnModel>(c.Id("addOnId"), c.Co)),
            ["GET GetRepairOperationRENTAREL"] = c => RentarelOut(OpId(Item(c).RepairOperationRENTARELId, c, "repairOperationRentarelId"), c),
            ["POST AddRepairOperationRENTAREL"] = c =>
            {
                var item = Item(c);
                item.RepairOperationRENTARELId ??= Add(new RepairOperationRENTARELModel(), c.Co).Id;
                return RentarelOut(item.RepairOperationRENTARELId.Value, c);
            },
            ["GET GetRENTARELCompares"] = c => All<RENTARELCompareModel>(c.Co).ToList(),
            ["GET GetRepairOperationRENTARELItem"] = c => Get<RepairOperationRENTARELItemModel>(c.Id("id"), c.Co) is var i && i.RepairOperationRENTARELId == RentarelId(c)
                ? Priced(c, i) : throw new ApiError(404, $"No RENTAREL item {c.Id("id")}."),
            ["GET GetRepairOperationRENTARELItemCurrent"] = c => Priced(c, CurrentRentarelItem(RentarelId(c), c.Co)),
            ["POST AddRepairOperationRENTARELItem"] = c =>
            {
                var item = Item(c);
                var r = c.B<RepairOperationRENTARELItemModel>();
                item.RepairOperationRENTARELId ??= Add(new RepairOperationRENTARELModel(), c.Co).Id;
                r.RepairOperationRENTARELId = item.RepairOperationRENTARELId.Value;
                r.RateMatrixSize = r.RateMatrixSizeId == null ? null : Get<RateMatrixSizeModel>(r.RateMatrixSizeId, c.Co);
                r.RateMatrixSeverity = r.RateMatrixSeverityId == null ? null : Get<RateMatrixSeverityModel>(r.RateMatrixSeverityId, c.Co);
                return AddChild(c, r);
            },
            ["PUT UpdateRepairOperationRENTARELItem"] = c =>
            {
                var r = c.B<RepairOperationRENTARELItemModel>();
                r.RepairOperationRENTARELId = RentarelId(c);
                return Get<RepairOperationRENTARELItemModel>(r.Id, c.Co).RepairOperationRENTARELId == r.RepairOperationRENTARELId ? ReplaceChild(c, r) : throw new ApiError(404, $"No RENTAREL item {r.Id}.");
            },
            ["GET GetRepairOperationRI"] = c => RiOut(OpId(Item(c).RepairOperationRIId, c, "riId"), c),
            ["POST AddRepairOperationRI"] = c =>
            {
                var item = Item(c);
                item.RepairOperationRIId ??= Add(new RepairOperationRIModel(), c.Co).Id;
                return RiOut(item.RepairOperationRIId.Value, c);
            },
            ["POST AddRepairOperationRIPart"] = c => AddChild(c, Part(c, c.B<RepairOperationRIPartModel>(), p => p.RepairOperationRIId = RiOut(OpId(Item(c).RepairOperationRIId, c, "riId"), c).Id)),
            ["PUT UpdateRepairOperationRIPart"] = c => ReplaceChild(c, Part(c, c.B<RepairOperationRIPartModel>(), p => p.RepairOperationRIId = RiOut(OpId(Item(c).RepairOperationRIId, c, "riId"), c).Id)),
            ["PUT SaveRepairOperationRIParts"] = c =>
            {
                var riId = RiOut(OpId(Item(c).RepairOperationRIId, c, "riId"), c).Id;
                RemoveWhere<RepairOperationRIPartModel>(c.Co, p => p.RepairOperationRIId == riId);
                foreach (var part in c.B<List<RepairOperationRIPartModel>>())
                    Add(Part(c, part, p => p.RepairOperationRIId = riId), c.Co);
                return Priced(c, true);
            },
            ["DELETE DeleteRepairOperationRIPart"] = c => Priced(c, Find<RepairOperationRIPartModel>(c.Id("riItemId"), c.Co)?.RepairOperationRIId == c.Id("riId") &&
                                                               Remove<RepairOperationRIPartModel>(c.Id("riItemId"), c.Co)),
            ["GET GetRepairOperationREPL"] = c => ReplOut(OpId(Item(c).RepairOperationREPLId, c, "replId"), c),
            ["POST AddRepairOperationREPL"] = c =>
            {
                var item = Item(c);
                item.RepairOperationREPLId ??= Add(new RepairOperationREPLModel(), c.Co).Id;
                return ReplOut(item.RepairOperationREPLId.Value, c);
            },
            ["POST AddRepairOperationREPLPart"] = c => AddChild(c, Part(c, c.B<RepairOperationREPLPartModel>(), p => p.RepairOperationREPLId = ReplOut(OpId(Item(c).RepairOperationREPLId, c, "replId"), c).Id)),
            ["PUT UpdateRepairOperationREPLPart"] = c => ReplaceChild(c, Part(c, c.B<RepairOperationREPLPartModel>(), p => p.RepairOperationREPLId = ReplOut(OpId(Item(c).RepairOperationREPLId, c, "replId"), c).Id)),
            ["PUT SaveRepairOperationREPLParts"] = c =>
            {
                var replId = ReplOut(OpId(Item(c).RepairOperationREPLId, c, "replId"), c).Id;
                RemoveWhere<RepairOperationREPLPartModel>(c.Co, p => p.RepairOperationREPLId == replId);
                foreach (var part in c.B<List<RepairOperationREPLPartModel>>())
                    Add(Part(c, part, p => p.RepairOperationREPLId = replId), c.Co);
                return Priced(c, true);
            },
            ["DELETE DeleteRepairOperationREPLPart"] = c => Priced(c, Find<RepairOperationREPLPartModel>(c.Id("replItemId"), c.Co)?.RepairOperationREPLId == c.Id("replId") &&
                                                                 Remove<RepairOperationREPLPartModel>(c.Id("replItemId"), c.Co)),
            ["GET GetRepairOperationSUBL"] = c => SublOut(OpId(Item(c).RepairOperationSUBLId, c, "repairOperationSublId"), c),
            ["POST AddRepairOperationSUBL"] = c =>
            {
                var item = Item(c);
                item.RepairOperationSUBLId ??= Add(new RepairOperationSUBLModel(), c.Co).Id;
                return SublOut(item.RepairOperationSUBLId.Value, c);
            },
            ["GET GetRepairOperationSUBLItemCurrent"] = c => Priced(c, CurrentSublItem(SublOut(OpId(Item(c).RepairOperationSUBLId, c, "repairOperationSublId"), c).Id, c.Co)),
            ["POST AddRepairOperationSUBLItem"] = c =>
            {
                var s = c.B<RepairOperationSUBLItemModel>();
                s.RepairOperationSUBLId = SublOut(OpId(Item(c).RepairOperationSUBLId, c, "sublId"), c).Id;
                return AddChild(c, s);
            },
            ["PUT UpdateRepairOperationSUBLItem"] = c =>
            {
                var s = c.B<RepairOperationSUBLItemModel>();
                s.RepairOperationSUBLId = SublOut(OpId(Item(c).RepairOperationSUBLId, c, "sublId"), c).Id;
                return Get<RepairOperationSUBLItemModel>(s.Id, c.Co).RepairOperationSUBLId == s.RepairOperationSUBLId ? ReplaceChild(c, s) : throw new ApiError(404, $"No sublet item {s.Id}.");
            },
        };

        int RentarelId(Call c) => OpId(Item(c).RepairOperationRENTARELId, c, "repairOperationRENTARELId");

        /// <summary>The operation id asked for, when it is the item's operation of that kind.</summary>
        static int OpId(int? onItem, Call c, string name) =>
            onItem is int id && id == c.Id(name) ? id : throw new ApiError(404, $"Estimate item {c.Id("estimateItemId")} has no operation {c.Id(name)}.");

        AccountModel AccountById(int? id) => Everyone<AccountModel>().FirstOrDefault(a => a.Id == id);

        T Part<T>(Call c, T part, Action<T> setParent) where T : BaseModel
        {
            setParent(part);
            if (part is RepairOperationREPLPartModel repl)
                repl.Part = Find<PartModel>(repl.PartId, c.Co);
            if (part is RepairOperationRIPartModel ri)
                ri.Part = Find<PartModel>(ri.PartId, c.Co);
            return part;
        }

        EstimateItemModel ItemOut(EstimateItemModel item, int company)
        {
            item.PhotoVehiclePanelCount = All<PhotoModel>(company).Count(p => p.EstimateId == item.EstimateId && p.VehiclePanelId == item.VehiclePanelId);
            return item;
        }

        RateMatrixModel RateMatrixOut(RateMatrixModel matrix)
        {
            var m = Copy<RateMatrixModel>(matrix);
            m.AddOns = All<RateMatrixAddOnModel>(0).Where(x => x.RateMatrixId == m.Id && !x.IsSoftDeleted).ToList();
            m.Sizes = All<RateMatrixSizeModel>(0).Where(x => x.RateMatrixId == m.Id).ToList();
            m.Severities = All<RateMatrixSeverityModel>(0).Where(x => x.RateMatrixId == m.Id).ToList();
            m.Prices = All<RateMatrixPriceModel>(0).Where(x => x.RateMatrixId == m.Id).ToList();
            return m;
        }

        /// <summary>Mails the text to each address of the body and logs it as a note of the given type.</summary>
        bool MailAll(Call c, NoteType type, int entityId, string text)
        {
            var to = c.B<List<string>>() ?? new List<string>();
            foreach (var address in to)
                Mail(address, text);
            Add(new NoteModel { Type = type, EntityId = entityId, Value = $"Emailed to {string.Join(", ", to)}.", TakenBy = c.Name, TakenDate = DateTimeOffset.Now }, c.Co);
            return true;
        }

        /// <summary>Stores the quote's name, contact, state and estimates; a new one is numbered after the company's last.</summary>
        QuoteModel SaveQuote(Call c, QuoteModel sent, bool add)
        {
            var q = add ? new QuoteModel { CreatedDate = DateTimeOffset.Now } : Get<QuoteModel>(sent.Id, c.Co);
            q.Name = sent.Name;
            q.ContactId = sent.ContactId;
            q.PerVehiclePrice = sent.PerVehiclePrice;
            q.IsInvoiced = sent.IsInvoiced;
            q.IsVoided = sent.IsVoided;
            q.SentDate = sent.SentDate;
            if (add)
            {
                q.Number = Math.Max(Get<AccountModel>(c.Co, c.Co).QuoteNumberSeed ?? 0, All<QuoteModel>(c.Co).Select(x => x.Number).DefaultIfEmpty().Max()) + 1;
                Add(q, c.Co);
            }
            if (sent.Estimates != null)
            {
                var ids = sent.Estimates.Select(e => Get<EstimateModel>(e.Id, c.Co).Id).Distinct().ToList();
                RemoveWhere<QuoteEstimateModel>(c.Co, x => x.QuoteId == q.Id);
                foreach (var id in ids)
                    Add(new QuoteEstimateModel { QuoteId = q.Id, EstimateId = id }, c.Co);
            }
            return QuoteOut(q.Id, c.Co);
        }

        RepairOperationAddModel AddOut(int id, Call c)
        {
            var op = Priced(c, Get<RepairOperationAddModel>(id, c.Co));
            op.AddOns = All<RepairOperationAddOnModel>(c.Co).Where(a => a.RepairOperationAddId == id).Select(a => { a.RateMatrixAddOn = Find<RateMatrixAddOnModel>(a.RateMatrixAddOnId, 0); return a; }).ToList();
            return op;
        }

        RepairOperationRENTARELModel RentarelOut(int id, Call c)
        {
            var op = Priced(c, Get<RepairOperationRENTARELModel>(id, c.Co));
            op.Items = All<RepairOperationRENTARELItemModel>(c.Co).Where(i => i.RepairOperationRENTARELId == id).ToList();
            return op;
        }

        RepairOperationRIModel RiOut(int id, Call c)
        {
            var op = Priced(c, Get<RepairOperationRIModel>(id, c.Co));
            op.Parts = All<RepairOperationRIPartModel>(c.Co).Where(p => p.RepairOperationRIId == id).ToList();
            return op;
        }

        RepairOperationREPLModel ReplOut(int id, Call c)
        {
            var op = Priced(c, Get<RepairOperationREPLModel>(id, c.Co));
            op.Parts = All<RepairOperationREPLPartModel>(c.Co).Where(p => p.RepairOperationREPLId == id).ToList();
            return op;
        }

        RepairOperationSUBLModel SublOut(int id, Call c)
        {
            var op = Priced(c, Get<RepairOperationSUBLModel>(id, c.Co));
            op.Items = All<RepairOperationSUBLItemModel>(c.Co).Where(s => s.RepairOperationSUBLId == id).ToList();
            return op;
        }

        QuoteModel QuoteOut(int id, int company)
        {
            var q = Get<QuoteModel>(id, company);
            q.Contact = Find<ContactModel>(q.ContactId, company);
            q.Estimates = All<QuoteEstimateModel>(company).Where(x => x.QuoteId == id).Select(x => Find<EstimateModel>(x.EstimateId, company)).Where(e => e != null)
                .Select(e => Copy<EstimateModel>(Recalc(e, company))).ToList();
            q.VehicleCount = q.Estimates.Count;
            // The per-vehicle price the user set, if any, stands for each vehicle's price.
            foreach (var e in q.Estimates)
            {
                e.PerVehiclePrice = q.PerVehiclePrice;
                e.Vehicle = VehicleOut(e.VehicleId, company);
            }
            q.TotalPrice = Math.Round(q.PerVehiclePrice * q.VehicleCount ?? q.Estimates.Sum(e => e.TotalPriceWithTax ?? 0), 2);
            return q;
        }
    }
}
