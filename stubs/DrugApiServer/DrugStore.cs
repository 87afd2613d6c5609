// Stand-in: the drug app's backend data, held in memory and seeded from SeedData.json (made-up content).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using Newtonsoft.Json;
using ValroNix.Api.ServiceContract.Portable.Admin.Account.Models;
using LegalTextLookUp = ValroNix.Api.ServiceContract.Portable.Admin.Info.LegalTextLookUp;
using ProfessionSpecialtyInfo = ValroNix.Api.ServiceContract.Portable.Admin.Info.ProfessionSpecialtyInfo;
using ValroNix.Api.ServiceContract.Portable.Mobile.Account.Models;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Api.ServiceContract.Portable.Tracking.RequestResponse;

namespace DrugApiServer
{
    public class Account
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string WorkZipCode { get; set; }
        public string Profession { get; set; }
        public string Specialty { get; set; }
        public string NetworkId { get; set; }
        public bool PasswordConfirmed { get; set; }
    }

    public class ChangeSet
    {
        public long VersionId { get; set; }
        public Tables Tables { get; set; }
    }

    public class Pill
    {
        public string ProductName { get; set; }
        public string CompanyName { get; set; }
        public string OffMarket { get; set; }
        public string Imprint1 { get; set; }
        public string Imprint2 { get; set; }
        public int ColorId { get; set; }
        public int ShapeId { get; set; }
        public int ScoringId { get; set; }
        public string Image { get; set; }
    }

    public class Seed
    {
        public List<Account> Accounts { get; set; }
        public List<ChangeSet> Versions { get; set; }
        public Dictionary<int, string> SectionHtml { get; set; }
        public Dictionary<int, string> LabelSectionHtml { get; set; }
        public List<LegalTextLookUp> LegalTexts { get; set; }
        public ProfessionSpecialtyInfo ProfessionSpecialtyInfo { get; set; }
        public List<GSDDProduct> Products { get; set; }
        public List<DrugDrugInteractionInfo> Interactions { get; set; }
        public List<DrugColor> DrugColorList { get; set; }
        public List<DrugShape> DrugShapeList { get; set; }
        public List<DrugScoring> DrugScoringList { get; set; }
        public List<Pill> Pills { get; set; }
        public List<DrugCompareGroup> CompareGroups { get; set; }
        public List<LegacyDrugSummaryMapping> LegacyMappings { get; set; }
    }

    public class DrugStore
    {
        // DRUGAPI_TOKEN_LIFETIME (a TimeSpan, e.g. "1.00:00:00") shortens the tokens' life, so a run can reach their expiry.
        static readonly TimeSpan TokenLifetime = TimeSpan.TryParse(Environment.GetEnvironmentVariable("DRUGAPI_TOKEN_LIFETIME"), out var lifetime) ? lifetime : TimeSpan.FromDays(14);
        readonly ConcurrentDictionary<string, (Account Account, DateTime Expires)> _tokens = new ConcurrentDictionary<string, (Account, DateTime)>();
        readonly object _lock = new object();

        public DrugStore(string seedFile)
        {
            Seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(seedFile));
            Current = Changes(0);
        }

        public Seed Seed { get; }

        /// <summary>The reference data as it stands at the latest version.</summary>
        public Tables Current { get; }

        public List<TrackEventRequest> Events { get; } = new List<TrackEventRequest>();

        #region Accounts and tokens

        Account Find(string email) => Seed.Accounts.FirstOrDefault(a => string.Equals(a.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        public (string Token, DateTime Issued, DateTime Expires)? SignIn(string userName, string password)
        {
            Account account;
            lock (_lock) account = Find(userName);
            if (account == null || account.Password != password)
                return null;
            var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            var issued = DateTime.UtcNow;
            _tokens[token] = (account, issued + TokenLifetime);
            return (token, issued, issued + TokenLifetime);
        }

        /// <summary>The account whose unexpired bearer token the header carries, else null.</summary>
        public Account Authorize(string header)
        {
            if (AuthenticationHeaderValue.TryParse(header, out var value) && string.Equals(value.Scheme, "Bearer", StringComparison.OrdinalIgnoreCase)
                && value.Parameter != null && _tokens.TryGetValue(value.Parameter, out var entry) && entry.Expires > DateTime.UtcNow)
                return entry.Account;
            return null;
        }

        // Each change below returns null when done, else the error text the app shows.

        public string Register(AdminRegisterBindingModel m)
        {
            if (string.IsNullOrWhiteSpace(m.Email) || string.IsNullOrEmpty(m.Password))
                return "The Email and Password fields are required.";
            if (m.Password != m.ConfirmPassword)
                return "The password and confirmation password do not match.";
            lock (_lock)
            {
                if (Find(m.Email) != null)
                    return $"Email '{m.Email.Trim()}' is already taken.";
                Seed.Accounts.Add(new Account
                {
                    Id = Seed.Accounts.Max(a => a.Id) + 1, Email = m.Email.Trim(), Password = m.Password, FirstName = m.FirstName, LastName = m.LastName,
                    WorkZipCode = m.WorkZipCode, Profession = m.Profession, Specialty = m.Specialty, NetworkId = m.NetworkId, PasswordConfirmed = true
                });
            }
            return null;
        }

        /// <summary>Moves the account that holds the request's network id onto the request's e-mail, password and details.</summary>
        public string Reregister(AdminRegisterBindingModel m)
        {
            if (m.Password != m.ConfirmPassword)
                return "The password and confirmation password do not match.";
            lock (_lock)
            {
                var account = Seed.Accounts.FirstOrDefault(a => !string.IsNullOrEmpty(m.NetworkId) && a.NetworkId == m.NetworkId.Trim());
                if (account == null)
                    return $"No account holds the key '{m.NetworkId}'.";
                var other = Find(m.Email);
                if (other != null && other != account)
                    return $"Email '{m.Email.Trim()}' is already taken.";
                account.Email = m.Email.Trim(); account.Password = m.Password; account.FirstName = m.FirstName; account.LastName = m.LastName;
                account.WorkZipCode = m.WorkZipCode; account.Profession = m.Profession; account.Specialty = m.Specialty; account.PasswordConfirmed = true;
            }
            return null;
        }

        public bool IsUserKeyExist(string key)
        {
            lock (_lock) return Seed.Accounts.Any(a => a.NetworkId != null && a.NetworkId == key?.Trim());
        }

        public string UpdateAccount(Account account, RegisterBindingModel m)
        {
            lock (_lock)
            {
                account.FirstName = m.FirstName; account.LastName = m.LastName; account.WorkZipCode = m.WorkZipCode;
                account.Profession = m.Profession; account.Specialty = m.Specialty;
            }
            return null;
        }

        public string ChangePassword(Account account, ChangePasswordBindingModel m)
        {
            if (account.Password != m.OldPassword)
                return "Incorrect password.";
            return SetPassword(account, m.NewPassword, m.ConfirmPassword);
        }

        public string SetPassword(Account account, string newPassword, string confirmPassword)
        {
            if (string.IsNullOrEmpty(newPassword))
                return "The New password field is required.";
            if (newPassword != confirmPassword)
                return "The new password and confirmation password do not match.";
            lock (_lock)
            {
                account.Password = newPassword;
                account.PasswordConfirmed = true;
            }
            return null;
        }

        public string ChangeEmail(Account account, ChangeEmailBindingModel m)
        {
            if (!string.Equals(account.Email, m.CurrentEmail?.Trim(), StringComparison.OrdinalIgnoreCase))
                return "The current email does not match this account.";
            if (string.IsNullOrWhiteSpace(m.NewEmail))
                return "The New email field is required.";
            lock (_lock)
            {
                if (Find(m.NewEmail) != null)
                    return $"Email '{m.NewEmail.Trim()}' is already taken.";
                account.Email = m.NewEmail.Trim();
            }
            return null;
        }

        /// <summary>Gives the account a temporary password, unconfirmed until SetConfirmedPassword; the "e-mail" goes to the console.</summary>
        public string ForgotPassword(string email)
        {
            string temporary;
            lock (_lock)
            {
                var account = Find(email);
                if (account == null)
                    return $"No account is registered for '{email}'.";
                temporary = Convert.ToHexString(RandomNumberGenerator.GetBytes(4)).ToLowerInvariant();
                account.Password = temporary;
                account.PasswordConfirmed = false;
            }
            Console.WriteLine($"[mail to {email}] Your temporary password is {temporary}");
            return null;
        }

        #endregion

        #region Reference data

        /// <summary>Every row changed after the given version, later changes winning; from version 0, the whole live data.</summary>
        public Tables Changes(long since)
        {
            var sets = Seed.Versions.Where(v => v.VersionId > since).OrderBy(v => v.VersionId).Select(v => v.Tables).ToList();
            return new Tables
            {
                tblDrugSummary = Merge(sets, since, t => t.tblDrugSummary, r => r.DrugSummaryId),
                tblDrugSummarySection = Merge(sets, since, t => t.tblDrugSummarySection, r => r.DrugSummarySectionId),
                tblDrugSummaryGeneric = Merge(sets, since, t => t.tblDrugSummaryGeneric, r => r.DrugSummaryGenericId),
                tblDrugLabel = Merge(sets, since, t => t.tblDrugLabel, r => r.DrugLabelId),
                tblLinkDrugSummaryDrugLabel = Merge(sets, since, t => t.tblLinkDrugSummaryDrugLabel, r => r.LinkDrugSummaryDrugLabelId),
                tblLinkDrugSummaryClass = Merge(sets, since, t => t.tblLinkDrugSummaryClass, r => r.LinkDrugSummaryClassId),
                tblDrugClass = Merge(sets, since, t => t.tblDrugClass, r => r.DrugClassId),
                tblLookupDrugSummarySection = Merge(sets, since, t => t.tblLookupDrugSummarySection, r => r.LookupDrugSummarySectionId),
                tblFullLabelSection = Merge(sets, since, t => t.tblFullLabelSection, r => r.FullLabelSectionId),
                tblVersion = new VersionInfo { VersionId = Seed.Versions.Max(v => v.VersionId) }
            };
        }

        static List<T> Merge<T>(List<Tables> sets, long since, Func<Tables, List<T>> rows, Func<T, int> key)
        {
            var deleted = typeof(T).GetProperty("Deleted");
            var merged = sets.SelectMany(t => rows(t) ?? new List<T>()).GroupBy(key).Select(g => g.Last())
                             .Where(r => since > 0 || !(bool)deleted.GetValue(r)).ToList();
            return merged.Count > 0 ? merged : null;
        }

        public List<DrugSummarySection> Sections(IEnumerable<int> ids) =>
            Current.tblDrugSummarySection.Where(s => ids.Contains(s.DrugSummarySectionId)).Select(s => new DrugSummarySection
            {
                DrugSummarySectionId = s.DrugSummarySectionId, DrugSummaryId = s.DrugSummaryId, LookupDrugSummarySectionId = s.LookupDrugSummarySectionId,
                Url = s.Url, SectionHtml = Seed.SectionHtml.TryGetValue(s.DrugSummarySectionId, out var html) ? html : string.Empty
            }).ToList();

        /// <summary>The label with its full text: each full-label section under an anchor named as its Url.</summary>
        public DrugLabel FullLabel(int drugLabelId)
        {
            var label = Current.tblDrugLabel.FirstOrDefault(l => l.DrugLabelId == drugLabelId);
            if (label == null)
                return null;
            var body = string.Concat(Current.tblFullLabelSection.Where(s => s.DrugLabelId == drugLabelId).OrderBy(s => s.SortOrder)
                .Select(s => $"<a name=\"{s.Url.TrimStart('#')}\"></a><h2>{s.Name}</h2>{Seed.LabelSectionHtml.GetValueOrDefault(s.FullLabelSectionId)}"));
            return new DrugLabel
            {
                DrugLabelId = label.DrugLabelId, DrugLabelVersionId = label.DrugLabelVersionId, BrandName = label.BrandName, GenericName = label.GenericName,
                Manufacturer = label.Manufacturer, Hidden = label.Hidden,
                LabelHtml = $"<html><head><title>{label.BrandName}</title></head><body><h1 class=\"DocumentTitle\">{label.BrandName} ({label.GenericName})</h1><p>{label.Manufacturer}</p>{body}</body></html>"
            };
        }

        public List<GSDDProduct> Products(string nameContains, int limit) =>
            Seed.Products.Where(p => p.ProductName.Contains((nameContains ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                         .OrderBy(p => p.ProductName).Take(limit).ToList();

        /// <summary>The interactions between any two of the pipe-separated products.</summary>
        public List<DrugDrugInteractionInfo> Interactions(string productIdList)
        {
            var ids = (productIdList ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            string name(string id) => Seed.Products.FirstOrDefault(p => p.ProductId == id)?.ProductName;
            return Seed.Interactions.Where(i => ids.Contains(i.ProductAId) && ids.Contains(i.ProductBId)).Select(i => new DrugDrugInteractionInfo
            {
                ProductAId = i.ProductAId, ProductAName = name(i.ProductAId), ProductBId = i.ProductBId, ProductBName = name(i.ProductBId),
                SeverityId = i.SeverityId, SeverityDescription = i.SeverityDescription, ProfessionalNotesAbbr = i.ProfessionalNotesAbbr,
                ClinicalManagementStatement = i.ClinicalManagementStatement
            }).ToList();
        }

        /// <summary>Pills matching every criterion given (an empty imprint or an id of 0 matches all), images under appUrl.</summary>
        public List<DrugIdentifier> FindPills(string imprint1, string imprint2, int colorId, int shapeId, int scoringId, string appUrl, string thumbNailFolder, int limit)
        {
            bool imprinted(Pill p, string imprint) => string.IsNullOrWhiteSpace(imprint)
                || new[] { p.Imprint1, p.Imprint2 }.Any(i => !string.IsNullOrEmpty(i) && i.Contains(imprint.Trim(), StringComparison.OrdinalIgnoreCase));
            return Seed.Pills.Where(p => imprinted(p, imprint1) && imprinted(p, imprint2) && (colorId == 0 || p.ColorId == colorId)
                                         && (shapeId == 0 || p.ShapeId == shapeId) && (scoringId == 0 || p.ScoringId == scoringId))
                .OrderBy(p => p.ProductName).Take(limit).Select(p => new DrugIdentifier
                {
                    ProductName = p.ProductName, CompanyName = p.CompanyName, OffMarket = p.OffMarket,
                    ProductImageName = new Uri(appUrl + p.Image), ProductImageThumbNailName = new Uri(appUrl + thumbNailFolder + p.Image)
                }).ToList();
        }

        #endregion
    }
}
