using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Mobile.Info
{
    /// <summary>
    /// Holds the profession, specialty and link tables together so lookups need no server call; any
    /// table may be null after deserialization.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ProfessionSpecialtyInfo
    {
        /// <summary>
        /// Member order starts at 2; order only affects element sequence, not matching by name.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 2)]
        public List<Profession> tblProfession { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 3)]
        public List<Specialty> tblSpecialty { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 4)]
        public List<LinkProfessionSpecialty> tblLinkProfessionSpecialty { get; set; }

        /// <summary>
        /// Returns a list of specialties available for a given profession code
        /// </summary>
        /// <param name="professionCode"></param>
        /// <returns></returns>
        public List<Specialty> GetSpecialtiesForProfession(string professionCode)
        {
            // Never returns null: a missing table yields an empty list.
            List<Specialty> results = null;

            if (tblLinkProfessionSpecialty == null || tblSpecialty == null)
            {
                results = new List<Specialty>();
            }
            else
            {
                // Only the input code is trimmed; stored link codes are compared as stored. The
                // join itself is case-sensitive on specialty code, so a link whose SpecialtyCode
                // differs in case from Specialty.Code is dropped. A specialty listed twice for a
                // profession appears twice.
                results = (from s in tblSpecialty
                           join l in tblLinkProfessionSpecialty on s.Code equals l.SpecialtyCode
                           where string.Compare(l.ProfessionCode, (professionCode ?? "").Trim(), StringComparison.OrdinalIgnoreCase) == 0
                           orderby s.Code
                           select s).ToList();
            }

            return results;
        }

        /// <summary>
        /// Returns TRUE if the specialty is valid for the profession
        /// </summary>
        /// <param name="professionCode"></param>
        /// <param name="specialtyCode"></param>
        /// <returns></returns>
        public bool IsValidSpecialtyForProfession(string professionCode, string specialtyCode)
        {
            bool result = false;

            // A null link table means no specialty is valid for any profession.
            if (tblLinkProfessionSpecialty != null)
            {
                // Both codes are trimmed and compared ignoring case, so " md " matches "MD". A
                // null input becomes "", which matches only links with an empty or null code.
                result = tblLinkProfessionSpecialty.Exists(link =>
                    string.Compare(link.ProfessionCode, (professionCode ?? "").Trim(), StringComparison.OrdinalIgnoreCase) == 0 && 
                    string.Compare(link.SpecialtyCode, (specialtyCode ?? "").Trim(), StringComparison.OrdinalIgnoreCase) == 0
                );
            }

            return result;
        }

        /// <summary>
        /// Returns TRUE if the profession has valid specialties
        /// </summary>
        /// <param name="professionCode"></param>
        /// <returns></returns>
        public bool ProfessionHasSpecialties(string professionCode)
        {
            bool result = false;

            if (tblLinkProfessionSpecialty != null)
            {
                // Blank or null input returns false before the links are checked, unlike
                // IsValidSpecialtyForProfession.
                result = !string.IsNullOrWhiteSpace(professionCode) &&
                    tblLinkProfessionSpecialty.Exists(link =>
                    string.Compare(link.ProfessionCode, (professionCode ?? "").Trim(), StringComparison.OrdinalIgnoreCase) == 0);
            }

            return result;
        }

        /// <summary>
        /// Returns all of the professions according to tblProfession, sorted by Code
        /// </summary>
        /// <returns></returns>
        public List<Profession> GetProfessions()
        {
            List<Profession> results = null;

            // Never returns null; the caller gets a new sorted list, not the stored one.
            if (tblProfession == null)
            {
                results = new List<Profession>();
            }
            else
            {
                // Default string ordering is culture-sensitive, not ordinal.
                results = tblProfession.OrderBy(profession => profession.Code).ToList();
            }

            return results;
        }

        /// <summary>
        /// Geturn the profession description by code, or empty string if not found.
        /// </summary>
        /// <param name="professionCode"></param>
        /// <returns></returns>
        public string GetProfessionDescription(string professionCode)
        {
            string result = "";

            // Returns "" both when the code is unknown and when the matched profession has a null
            // description. The first match wins if codes repeat.
            if (tblProfession != null)
            {
                result = tblProfession
                    .Where(profession => string.Compare(profession.Code, (professionCode ?? "").Trim(), StringComparison.OrdinalIgnoreCase) == 0)
                    .Select(profession => profession.Description)
                    .FirstOrDefault() ?? "";
            }

            return result;
        }

        /// <summary>
        /// Geturn the specialty description by code, or empty string if not found.
        /// </summary>
        /// <param name="specialtyCode"></param>
        /// <returns></returns>
        public string GetSpecialtyDescription(string specialtyCode)
        {
            string result = "";

            // Same rules as GetProfessionDescription: trimmed, case-insensitive, first match, ""
            // when absent.
            if (tblSpecialty != null)
            {
                result = tblSpecialty
                    .Where(specialty => string.Compare(specialty.Code, (specialtyCode ?? "").Trim(), StringComparison.OrdinalIgnoreCase) == 0)
                    .Select(specialty => specialty.Description)
                    .FirstOrDefault() ?? "";
            }

            return result;
        }
    }
}
