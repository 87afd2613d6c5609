/*
 * Builds the AutoMapper setup the repository and view models use. InitializeMapping runs
 * CreateMaps twice: first straight into the static Mapper, then into a fresh configuration that
 * replaces it, with IgnoreAllNonExisting added to every map. Inside CreateMaps, the local Map
 * helper declares each pair and adds the ignore step only on the second pass. The local Use helper
 * sends a pair to one of the project's hand-written mappers, both for creating a new destination
 * and for filling an existing one. Most pairs rename an id or flatten a nested value. An external
 * part is split from its "name; detail" description, with its quantity fixed at 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using AutoMapper;
using AutoMapper.Configuration;
using ValroNix.MobileCore.Extensions;
using ValroNix.MobileCore.Maps;
using ValroNix.MobileCore.Maps.ModelToViewModel;
using ValroNix.MobileCore.Maps.ModelToViewModel.Contacts;
using ValroNix.MobileCore.Maps.ModelToViewModel.Estimates;
using ValroNix.MobileCore.Maps.ModelToViewModel.ProjectSiteInvite;
using ValroNix.MobileCore.Maps.ModelToViewModel.ProjectSiteUsers;
using ValroNix.MobileCore.Maps.ModelToViewModel.Vehicles;
using ValroNix.MobileCore.Maps.ViewModelToModel.Contacts;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Contacts;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Photos;
using ValroNix.MobileCore.ViewModels.Projects;
using ValroNix.MobileCore.ViewModels.ProjectSiteUsers;
using ValroNix.MobileCore.ViewModels.RateMatrix;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ValroNix.MobileCore.ViewModels.Sites;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models;
using CreateNewAccount = ValroNix.MobileCore.ViewModels.CreateNewAccount.CreateNewAccount;
using NewPassword = ValroNix.MobileCore.ViewModels.CreateNewAccount.NewPassword;
using Profile = ValroNix.MobileCore.ViewModels.Settings.Profile;
using RateMatrixAddOn = ValroNix.MobileCore.ViewModels.RateMatrix.AddOn;
using RepairOperationAddOn = ValroNix.MobileCore.ViewModels.RepairOperation.AddOn;
using VehicleModel = ValroNix.Models.VehicleModel;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        /// <summary>
        /// Sets up AutoMapper's static Mapper, once, with the maps the repository and the view
        /// models call it for. IgnoreAllNonExisting reads a map from Mapper.Configuration, so the
        /// maps are declared in a first pass and declared again with it in the second.
        /// </summary>
        void InitializeMapping()
        {
            // MappingInitialized is set only after both passes finish, so a repeated call returns
            // at once, and a call after a throw in either pass starts over from the beginning.
            if (MappingInitialized)
                return;

            // First pass, without the ignore step: it fills Mapper.Configuration with every map,
            // so the second pass's IgnoreAllNonExisting has maps to read.
            Mapper.Initialize(cfg => CreateMaps(cfg, false));

            // The second pass goes into a standalone expression rather than into an Initialize
            // lambda, so the first configuration stays in place and readable while the maps are
            // declared again.
            var configuration = new MapperConfigurationExpression();
            CreateMaps(configuration, true);

            // AutoMapper's static Mapper refuses a second Initialize until Reset clears it. The
            // first configuration was only needed while the second pass was being built.
            Mapper.Reset();
            Mapper.Initialize(configuration);

            // Set last, so only a complete two-pass setup counts as done.
            MappingInitialized = true;
        }

        /// <summary>
        /// Where the project has its own mapper for a pair, the map hands over to it.
        /// </summary>
        static void CreateMaps(IMapperConfigurationExpression cfg, bool ignoreAllNonExisting)
        {
            // AutoMapper 8 closes each generic extension method of its list (Enumerable's) over a
            // source's generic interface arguments; the newer runtime's non-public, constrained
            // Enumerable helpers cannot be closed that way, so only the public ones are kept.
            ((List<MethodInfo>)typeof(AutoMapper.Profile).GetField("_sourceExtensionMethods", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(cfg)).RemoveAll(m => !m.IsPublic);

            // A view model's commands belong to the instance, so they are never copied.
            cfg.ShouldMapProperty = p => p.GetMethod != null && p.GetMethod.IsPublic && !typeof(ICommand).IsAssignableFrom(p.PropertyType);

            // Every pair below is declared through this helper, so the two passes declare the same
            // maps and differ only in the ignore step.
            IMappingExpression<TSource, TDestination> Map<TSource, TDestination>()
            {
                var expression = cfg.CreateMap<TSource, TDestination>();
                // Only the second pass adds the ignore step, because only then does
                // Mapper.Configuration already hold the first pass's maps.
                return ignoreAllNonExisting ? expression.IgnoreAllNonExisting() : expression;
            }

            // TMapper must map both to a new destination and onto an existing one. One instance is
            // made per pair when the maps are declared, and every later mapping of that pair
            // shares it.
            void Use<TSource, TDestination, TMapper>() where TMapper : IMapToNew<TSource, TDestination>, IMapToExisting<TSource, TDestination>, new()
            {
                var mapper = new TMapper();
                // The converter replaces AutoMapper's member-by-member copy for this pair, so the
                // project's mapper alone decides every member.
                Map<TSource, TDestination>().ConvertUsing((source, destination) =>
                {
                    // Mapper.Map<TDestination>(source) passes no destination, so the hand-written
                    // mapper creates the object. Mapper.Map(source, destination) passes the
                    // caller's object, which is filled in place and returned, so the caller keeps
                    // the same reference.
                    if (destination == null)
                        return mapper.Map(source);

                    mapper.Map(source, destination);
                    return destination;
                });
            }

            // A view model copied onto another of its type (Remap)
            Map<Account, Account>();
            Map<Contact, Contact>();
            Map<Estimate, Estimate>();
            Map<EstimateContact, EstimateContact>();
            Map<Operation, Operation>();
            Map<PhotoInformation, PhotoInformation>();
            Map<Price, Price>();
            Map<Profile, Profile>();
            Map<Project, Project>();
            Map<ProjectSiteUserInvite, ProjectSiteUserInvite>();
            Map<RENTARELItem, RENTARELItem>();
            Map<Severity, Severity>();
            Map<Site, Site>();
            Map<Size, Size>();
            Map<Vehicle, Vehicle>();

            // Accounts and sign-in
            Use<AccountModel, Account, AccountModelToAccount>();
            // The account form's field names differ from the API model's; the remaining members
            // match by name.
            Map<CreateNewAccount, AccountAddModel>()
                .ForMember(d => d.Email, o => o.MapFrom(s => s.EmailAddress))
                .ForMember(d => d.Address1, o => o.MapFrom(s => s.StreetAddress1))
                .ForMember(d => d.Address2, o => o.MapFrom(s => s.StreetAddress2));
            Map<NewPassword, ChangePasswordModel>()
                .ForMember(d => d.NewPassword, o => o.MapFrom(s => s.Password));
            // The reset request's user name is the email address the user typed.
            Map<ResetPassword, ResetPasswordModel>()
                .ForMember(d => d.UserName, o => o.MapFrom(s => s.EmailAddress));
            Map<Account, AccountSettingsModel>();
            Map<Account, AccountCreditCardModel>();
            Map<UserClassificationModel, UserClassification>();

            // Contacts and notes
            Use<ContactModel, Contact, ContactModelToContact>();
            // Contacts go both ways through hand-written mappers, so a contact edited on the
            // device maps back to the model the API takes.
            Use<Contact, ContactModel, ContactToContactModel>();
            // The estimate contact's id is EstimateContactId on the view model and Id on the
            // model; the next pair maps it back the same way.
            Map<EstimateContactModel, EstimateContact>()
                .ForMember(d => d.EstimateContactId, o => o.MapFrom(s => s.Id));
            Map<EstimateContact, EstimateContactModel>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.EstimateContactId));
            Map<EstimateContactModel, ViewModels.Estimates.SelectableContact>()
                .ForMember(d => d.EstimateContactId, o => o.MapFrom(s => s.Id));
            // The whole source model is handed to Contact, so AutoMapper maps it with whichever
            // declared pair matches that member's type.
            Map<ContactModel, ViewModels.Estimates.SelectableContact>()
                .ForMember(d => d.ContactId, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.Contact, o => o.MapFrom(s => s));
            // Notes rename both the id and the type, and the pair after this one reverses both
            // renames.
            Map<NoteModel, Note>()
                .ForMember(d => d.NoteId, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.NoteType, o => o.MapFrom(s => s.Type));
            Map<Note, NoteModel>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.NoteId))
                .ForMember(d => d.Type, o => o.MapFrom(s => s.NoteType));

            // Estimates, vehicles and photos
            Use<EstimateSummaryModel, Estimate, EstimateSummaryModelToEstimate>();
            Map<Estimate, EstimateSettingsModel>();
            Map<EstimateItem, EstimateItemModel>();
            Use<VehicleModel, Vehicle, VehicleModelToVehicle>();
            // Vehicles come in through a hand-written mapper but go back through this plain map,
            // which renames VehicleId to Id.
            Map<Vehicle, VehicleModel>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.VehicleId));
            Map<VehicleTypeModel, VehicleType>()
                .ForMember(d => d.VehicleTypeId, o => o.MapFrom(s => s.Id));
            // The panel's name, location and section are read from the model's nested Panel,
            // PanelLocation and PanelSection objects.
            Map<VehiclePanelModel, VehiclePanel>()
                .ForMember(d => d.VehiclePanelId, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.VehiclePanelName, o => o.MapFrom(s => s.Panel.Name))
                .ForMember(d => d.PanelLocationType, o => o.MapFrom(s => s.PanelLocation.Location))
                .ForMember(d => d.PanelSectionType, o => o.MapFrom(s => s.PanelSection.Section));
            Map<PanelLocationModel, PanelLocation>()
                .ForMember(d => d.PanelLocationId, o => o.MapFrom(s => s.Id));
            Map<ColorModel, VehicleColor>();
            Map<PhotoModel, PhotoInformation>()
                .ForMember(d => d.PhotoId, o => o.MapFrom(s => s.Id));
            // A null PhotoId is sent to the API as id 0.
            Map<PhotoInformation, PhotoModel>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.PhotoId ?? 0));

            // Projects, sites and their users
            Map<ProjectModel, Project>()
                .ForMember(d => d.ProjectId, o => o.MapFrom(s => s.Id));
            // Projects and sites keep their id as ProjectId and SiteId on the view model and as Id
            // on the model, in both directions.
            Map<Project, ProjectModel>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.ProjectId));
            Map<SiteModel, Site>()
                .ForMember(d => d.SiteId, o => o.MapFrom(s => s.Id));
            Map<Site, SiteModel>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.SiteId));
            Map<ProjectSiteAccountModel, ProjectSiteAccount>();
            Map<ProjectSiteAccount, ProjectSiteAccountModel>();
            // Project site users and their invites are built by hand-written mappers from the same
            // models that map by name to ProjectSiteAccount and ProjectSiteAccountInvite.
            Use<ProjectSiteAccountModel, ProjectSiteUser, ModelToProjectSiteUser>();
            Map<InviteProjectSiteAccountModel, ProjectSiteAccountInvite>();
            Use<InviteProjectSiteAccountModel, ProjectSiteUserInvite, InviteProjectSiteAccountModelToProjectSiteUserInvite>();

            // Rate matrices
            Map<RateMatrixModel, RateMatrix>();
            // The add-on's id arrives as Id and is kept as AddOnId.
            Map<RateMatrixAddOnModel, RateMatrixAddOn>()
                .ForMember(d => d.AddOnId, o => o.MapFrom(s => s.Id));
            Map<RateMatrixSeverityModel, Severity>();
            Map<RateMatrixSizeModel, Size>();
            // The model names the price's keys RateMatrixSeverityId and RateMatrixSizeId; the view
            // model names them SeverityRateMatrixId and SizeRateMatrixId.
            Map<RateMatrixPriceModel, Price>()
                .ForMember(d => d.SeverityRateMatrixId, o => o.MapFrom(s => s.RateMatrixSeverityId))
                .ForMember(d => d.SizeRateMatrixId, o => o.MapFrom(s => s.RateMatrixSizeId));

            // Repair operations
            Map<PartModel, Part>();
            // The model's AddOns fill RateMatrixAddOns, and each element is mapped by whichever
            // declared pair matches its types.
            Map<RepairOperationAddModel, Add>()
                .ForMember(d => d.AddId, o => o.MapFrom(s => s.Id))
                .ForMember(d => d.RateMatrixAddOns, o => o.MapFrom(s => s.AddOns));
            Map<RepairOperationAddOnModel, RepairOperationAddOn>()
                .ForMember(d => d.AddOnId, o => o.MapFrom(s => s.Id));
            Map<RepairOperationAddOn, RepairOperationAddOnModel>()
                .ForMember(d => d.Id, o => o.MapFrom(s => s.AddOnId));
            Map<RepairOperationRENTARELModel, RENTAREL>();
            // The text fields set their numbers, so they are filled from the numbers, as the
            // project's own mappers do.
            Map<RepairOperationRENTARELItemModel, RENTARELItem>()
                .ForMember(d => d.PriceOverrideField, o => o.MapFrom(s => s.Price.HasValue ? s.Price.Value.ToString(CultureInfo.InvariantCulture) : null))
                .ForMember(d => d.LaborHoursField, o => o.MapFrom(s => s.LaborHours.HasValue ? s.LaborHours.Value.ToString(CultureInfo.InvariantCulture) : null))
                .ForMember(d => d.PushToPaintCostField, o => o.MapFrom(s => s.PushToPaintCost.HasValue ? s.PushToPaintCost.Value.ToString(CultureInfo.InvariantCulture) : null));
            // The way back has no ForMember, so only members with the same name are copied.
            Map<RENTARELItem, RepairOperationRENTARELItemModel>();
            Map<RepairOperationRIModel, RI>();
            Map<RepairOperationRIPartModel, RIItem>();
            // Part is left untouched on the model when an RI item goes back; every other member
            // maps by name.
            Map<RIItem, RepairOperationRIPartModel>()
                .ForMember(d => d.Part, o => o.Ignore());
            // REPL and SUBL operations and their items map purely by member name.
            Map<RepairOperationREPLModel, REPL>();
            Map<RepairOperationREPLPartModel, REPLItem>();
            Map<REPLItem, RepairOperationREPLPartModel>();
            Map<RepairOperationSUBLModel, SUBL>();
            Map<RepairOperationSUBLItemModel, SUBLItem>();
            Map<SUBLItem, RepairOperationSUBLItemModel>();

            // An external part, as the parts service describes it: "name; detail" in Description,
            // the part type in the service's words, quantity 1.
            Map<ExternalPart, REPLItem>()
                .ForMember(d => d.Name, o => o.MapFrom(s => (s.Description ?? string.Empty).Split(new[] { ';' }, 2)[0].Trim()))
                .ForMember(d => d.Description, o => o.MapFrom(s => (s.Description ?? string.Empty).Split(new[] { ';' }, 2).Last().Trim()))
                .ForMember(d => d.Price, o => o.MapFrom(s => s.KeyList))
                .ForMember(d => d.LaborHours, o => o.MapFrom(s => s.BodyLabor))
                .ForMember(d => d.PaintLaborHours, o => o.MapFrom(s => s.PaintLabor))
                .ForMember(d => d.Quantity, o => o.MapFrom(s => 1))
                .ForMember(d => d.PartType, o => o.MapFrom(s => RepairOperationREPLPartModel.GetRentarelInternalPartType(s.PartType ?? string.Empty)));
        }
    }
}
