using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ValroNix.Api.ServiceContract.Portable.Admin.Info
{
	/// <summary>
	/// Profession Specialty data
	/// </summary>
	[DataContract(Namespace = "")]
	public class ProfessionSpecialtyInfo
	{
		#region public properties

		/// <summary>
		/// Table of row definitions for Professions
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 2)]
		public List<Profession> tblProfession { get; set; }
		/// <summary>
		/// Table of row definitions for Specialties
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 3)]
		public List<Specialty> tblSpecialty { get; set; }
		/// <summary>
		/// Table of row definitions for Profession to Specialty links
		/// </summary>
		[DataMember(EmitDefaultValue = false, Order = 4)]
		public List<LinkProfessionSpecialty> tblLinkProfessionSpecialty { get; set; }
		#endregion

		#region public method(s)
		/// <summary>
		/// Default Constructor
		/// </summary>
		public ProfessionSpecialtyInfo() { }

		/// <summary>
		/// Get an ordered list of specialty objects for the specified profession, in that order.
		/// Will return an empty list if the profession is not found, or has no specialties.
		/// </summary>
		/// <param name="professionCode">The profession code</param>
		/// <returns>An ordered list of specialty objects for the specified profession</returns>
		public List<Specialty> GetSpecialtiesForProfession(string professionCode)
		{
			List<Specialty> result = null;

			// A missing table yields an empty list rather than null, so callers can iterate the
			// result without checking.
			if ((this.tblLinkProfessionSpecialty == null) || (this.tblSpecialty == null))
			{
				// nothing found
				result = new List<Specialty>();
			}
			else
			{
				// The join on Code is exact and case-sensitive, while the profession match is
				// case-insensitive after trimming; a specialty listed once per matching link
				// appears once per link row.
				result = (from specialty in this.tblSpecialty
						  join link in tblLinkProfessionSpecialty
						  on specialty.Code equals link.SpecialtyCode
						  where string.Compare(link.ProfessionCode, (professionCode ?? "").Trim(), StringComparison.OrdinalIgnoreCase) == 0
						  orderby specialty.Code
						  select specialty).ToList();
			}

			return result;
		}

		/// <summary>
		/// Check if the specified specialty is valid for the profession
		/// </summary>
		/// <param name="professionCode">Profession</param>
		/// <param name="specialtyCode">Specialty</param>
		/// <returns>
		/// True: The specialty is valid for the specified profession
		/// False: The specialty is not valid, or not found
		/// </returns>
		public bool IsValidSpecialtyForProfession(string professionCode, string specialtyCode)
		{
			bool result = false;

			if (this.tblLinkProfessionSpecialty != null)
			{
				// Only the link table is consulted, so a pair can be valid even when neither code
				// exists in the profession or specialty tables.
				result = this.tblLinkProfessionSpecialty.Exists(delegate (LinkProfessionSpecialty link)
				{
					return ((string.Compare(link.ProfessionCode, (professionCode ?? "").Trim(), StringComparison.OrdinalIgnoreCase) == 0)
						&&
						(string.Compare(link.SpecialtyCode, (specialtyCode ?? "").Trim(), StringComparison.OrdinalIgnoreCase) == 0)
						);
				});
			}

			return result;
		}

		/// <summary>
		/// Check if the professionCode is valid
		/// </summary>
		/// <param name="professionCode">Profession</param>
		/// <returns>
		/// True: The professionCode is valid
		/// False: The professionCode is not valid, or not found
		/// </returns>
		public bool IsValidProfession(string professionCode)
		{
			bool result = false;
			// Trimmed once outside the predicate so it is not recomputed for every row; comparison
			// ignores case, so " md " matches "MD".
			string prCode = (professionCode ?? "").Trim();

			if (this.tblProfession != null)
			{
				result = this.tblProfession.Exists(delegate (Profession profession)
				{
					return (string.Compare(profession.Code, prCode, StringComparison.OrdinalIgnoreCase) == 0);
				});
			}

			return result;
		}

		/// <summary>
		/// Check if the specified profession has any specialties
		/// </summary>
		/// <param name="professionCode">Profession</param>
		/// <returns>
		/// True: The specified profession has specialties
		/// False: The specified profession has no specialties, or its not found
		/// </returns>
		public bool ProfessionHasSpecialties(string professionCode)
		{
			bool result = false;

			if (this.tblLinkProfessionSpecialty != null)
			{
				// A null or whitespace code returns false before scanning, unlike the other
				// lookups, which compare it as an empty string.
				result = (!string.IsNullOrWhiteSpace(professionCode))
					&& this.tblLinkProfessionSpecialty.Exists(delegate (LinkProfessionSpecialty link)
					{
						return (string.Compare(link.ProfessionCode, (professionCode ?? "").Trim(), StringComparison.OrdinalIgnoreCase) == 0);
					});
			}

			return result;
		}

		/// <summary>
		/// Get an ordered list of professions
		/// </summary>
		/// <returns>An ordered list of professions</returns>
		public List<Profession> GetProfessions()
		{
			List<Profession> result = null;

			if (this.tblProfession == null)
			{
				// nothing found
				result = new List<Profession>();
			}
			else
			{
				// Ordering uses the default string comparer, which is culture-sensitive, so the
				// order can differ from the ordinal case-insensitive matching used elsewhere.
				result = this.tblProfession.OrderBy(profession => profession.Code).ToList();
			}

			return result;
		}

		/// <summary>
		/// Get the matching profession description
		/// </summary>
		/// <param name="professionCode">profession code</param>
		/// <returns>The matching profession description, or an empty string</returns>
		public string GetProfessionDescription(string professionCode)
		{
			string result = "";

			if (this.tblProfession != null)
			{
				// The first match in table order wins when codes repeat; a null description is
				// turned into an empty string.
				result = this.tblProfession.Where(profession => (string.Compare(profession.Code, (professionCode ?? "").Trim(), StringComparison.OrdinalIgnoreCase) == 0))
						.Select(profession => profession.Description)
						.FirstOrDefault() ?? "";
			}

			return result;
		}

		/// <summary>
		/// Get the matching specialty description
		/// </summary>
		/// <param name="professionCode">profession code</param>
		/// <param name="specialtyCode">specialty code</param>
		/// <returns>The matching specialty description, or an empty string</returns>
		public string GetSpecialtyDescription(string professionCode, string specialtyCode)
		{
			string result = "";
			string spCode = (specialtyCode ?? "").Trim();
			string prCode = (professionCode ?? "").Trim();

			if ((this.tblSpecialty != null) && (this.tblLinkProfessionSpecialty != null))
			{
				// The specialty must both exist in the specialty table and be linked to the
				// profession; a link without a specialty row yields an empty string.
				result = (from specialty in this.tblSpecialty 
						join link in tblLinkProfessionSpecialty
						on specialty.Code equals link.SpecialtyCode
						where ((string.Compare(link.ProfessionCode, prCode, StringComparison.OrdinalIgnoreCase) == 0)
								&&
								(string.Compare(link.SpecialtyCode, spCode, StringComparison.OrdinalIgnoreCase) == 0)
						)
						orderby specialty.Code
						select specialty.Description).FirstOrDefault() ?? "";
			}
			
			return result;
		}
		#endregion
	}
}
