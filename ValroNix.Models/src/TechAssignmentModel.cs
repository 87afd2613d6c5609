/*
 * Records which account is assigned to an estimate and which parts of its work that account
 * covers. TechAssignmentModel holds the account, the estimate, a FullVehiclePrice flag and four
 * lists of link rows, one per kind of work. Each link row points back through TechAssignmentId and
 * forward to a RENTAREL operation, an RI part, a REPL part, or a conventional item.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValroNix.Models
{
    /// <summary>
    /// A conventional link can point to an estimate item or a REPL part; both ids are nullable.
    /// RepairType holds the conventional repair kind.
    /// </summary>
    public class TechAssignmentConventionalModel : BaseModel
    {
        public override int Id { get; set; }
        public Enums.ConventionalRepairType RepairType { get; set; }
        public int TechAssignmentId { get; set; }

        public int? EstimateItemId { get; set; }
        public EstimateItemModel EstimateItemModel { get; set; }

        public int? RepairOperationREPLPartId { get; set; }
        public RepairOperationREPLPartModel RepairOperationREPLPart { get; set; }
    }

    /// <summary>
    /// RI and REPL links require a part id, unlike the conventional link.
    /// </summary>
    public class TechAssignmentRIModel : BaseModel
    {
        public override int Id { get; set; }
        public int TechAssignmentId { get; set; }
        public int RepairOperationRIPartId { get; set; }
        public RepairOperationRIPartModel RepairOperationRIPart { get; set; }
    }

    public class TechAssignmentREPLModel : BaseModel
    {
        public override int Id { get; set; }
        public int TechAssignmentId { get; set; }
        public int RepairOperationREPLPartId { get; set; }
        public RepairOperationREPLPartModel RepairOperationREPLPart { get; set; }
    }

    /// <summary>
    /// Links one tech assignment to a whole RENTAREL operation.
    /// </summary>
    public class TechAssignmentRENTARELModel : BaseModel
    {
        public override int Id { get; set; }
        public int TechAssignmentId { get; set; }
        public int RepairOperationRENTARELId { get; set; }
        public RepairOperationRENTARELModel RepairOperationRENTAREL { get; set; }
        
    }

    public class TechAssignmentModel : BaseModel
    {
        public override int Id { get; set; }
        public int AccountId { get; set; }
        public AccountModel Account { get; set; }
        public int EstimateId { get; set; }
        public EstimateModel Estimate { get; set; }
        public bool FullVehiclePrice { get; set; }

        public IList<TechAssignmentRENTARELModel> TechAssignmentRENTARELModels { get; set; }
        public IList<TechAssignmentREPLModel> TechAssignmentREPLModels { get; set; }
        public IList<TechAssignmentRIModel> TechAssignmentRIModels { get; set; }
        public IList<TechAssignmentConventionalModel> TechAssignmentConventionalModels { get; set; }
    }
}
