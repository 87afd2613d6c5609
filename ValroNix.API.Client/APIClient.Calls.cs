/*
 * Maps typed client calls onto named server operations: each method forwards to one of the shared
 * helpers Get, Post, Put or Delete. It passes an operation name, an anonymous object of scalar
 * values or null, for Post and Put a body object or null, and a cancellation token. Little is
 * computed locally beyond building those arguments, apart from the list overload of
 * GetEstimatesForList and the two methods that read the response's Result. Some calls go through
 * EnsureSuccess and others return the helper's task directly, so handling of a failed response
 * differs between similar methods. Overloads that share a name often reach different operations,
 * and the compiler picks them by argument type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ValroNix.API.Client.Requests;
using ValroNix.Models;

namespace ValroNix.API.Client
{
    public partial class APIClient
    {
        #region Account, sign-in and settings

        /// <summary>
        /// The only call here whose token has a default, so it can be made with no arguments. Null
        /// is passed where other reads pass their values object, so the operation is named by its
        /// operation name alone.
        /// </summary>
        public Task<APIResponse<AccountModel>> Login(CancellationToken cancellationToken = default(CancellationToken)) =>
            Get<AccountModel>("Login", null, cancellationToken);

        /// <summary>
        /// Trades a Google id token for a password the client then signs in with.
        /// </summary>
        public Task<APIResponse<string>> LoginGoogle(string idToken) =>
            Post<string>("LoginGoogle", new { idToken }, null, CancellationToken.None);

        /// <summary>
        /// Like LoginGoogle, it takes no token and passes CancellationToken.None, so a caller
        /// cannot abort it. The value key is accessToken because an anonymous object takes its
        /// member names from the variables used to build it. Renaming the parameter therefore
        /// renames the key handed to Post.
        /// </summary>
        public Task<APIResponse<string>> LoginFacebook(string accessToken) =>
            Post<string>("LoginFacebook", new { accessToken }, null, CancellationToken.None);

        /// <summary>
        /// Creates the account; the result is the password to sign in with.
        /// </summary>
        public Task<APIResponse<string>> AddAccount(AccountAddModel addAccount, CancellationToken cancellationToken) =>
            Post<string>("AddAccount", null, addAccount, cancellationToken);

        /// <summary>
        /// Both this call and ResetPassword below send their model as the body with null for the
        /// values object. This one uses Put, while ResetPassword uses Post.
        /// </summary>
        public Task<APIResponse<bool>> ChangePassword(ChangePasswordModel changePasswordModel, CancellationToken cancellationToken) =>
            Put<bool>("ChangePassword", null, changePasswordModel, cancellationToken);

        /// <summary>
        /// Uses Post rather than Put, although like ChangePassword it yields a bool. The whole
        /// model travels as the body.
        /// </summary>
        public Task<APIResponse<bool>> ResetPassword(ResetPasswordModel resetPasswordModel, CancellationToken cancellationToken) =>
            Post<bool>("ResetPassword", null, resetPasswordModel, cancellationToken);

        /// <summary>
        /// The three UpdateAccount overloads differ only in the model type, and each reaches its
        /// own operation name. The compiler picks one from the argument's static type. A literal
        /// null first argument matches all three and will not compile without a cast.
        /// </summary>
        public Task<APIResponse<bool>> UpdateAccount(AccountUpdateModel accountUpdateModel, CancellationToken cancellationToken) =>
            Put<bool>("UpdateAccount", null, accountUpdateModel, cancellationToken);

        /// <summary>
        /// Picked for an AccountSettingsModel argument and sent to UpdateAccountSettings, not
        /// UpdateAccount.
        /// </summary>
        public Task<APIResponse<bool>> UpdateAccount(AccountSettingsModel accountModel, CancellationToken cancellationToken) =>
            Put<bool>("UpdateAccountSettings", null, accountModel, cancellationToken);

        /// <summary>
        /// Picked for an AccountCreditCardModel and sent to UpdateAccountCreditCard. The card model
        /// is the body and no values object is passed.
        /// </summary>
        public Task<APIResponse<bool>> UpdateAccount(AccountCreditCardModel creditCardAccountModel, CancellationToken cancellationToken) =>
            Put<bool>("UpdateAccountCreditCard", null, creditCardAccountModel, cancellationToken);

        /// <summary>
        /// The invite model is sent whole as the body. Only a bool comes back, not the stored
        /// invite.
        /// </summary>
        public Task<APIResponse<bool>> AddAccountInvite(AccountInviteModel inviteAccount, CancellationToken cancellationToken) =>
            Post<bool>("AddAccountInvite", null, inviteAccount, cancellationToken);

        /// <summary>
        /// Only the project id is sent. No radius is passed from this side.
        /// </summary>
        public Task<APIResponse<IList<AccountModel>>> GetAccountsWithinRadius(int projectId, CancellationToken cancellationToken) =>
            Get<IList<AccountModel>>("GetAccountsWithinRadius", new { projectId }, cancellationToken);

        /// <summary>
        /// The search term is handed to Get unchanged. No trimming or empty check happens here, so
        /// a null or empty term is passed on as it is.
        /// </summary>
        public Task<APIResponse<IList<AccountModel>>> SearchRentarelUsers(string searchTerm, CancellationToken cancellationToken) =>
            Get<IList<AccountModel>>("SearchRentarelUsers", new { searchTerm }, cancellationToken);

        /// <summary>
        /// Returns one AccountModel, the owner of the estimate given by estimateId.
        /// </summary>
        public Task<APIResponse<AccountModel>> GetEstimateOwnerAccount(int estimateId, CancellationToken cancellationToken) =>
            Get<AccountModel>("GetEstimateOwnerAccount", new { estimateId }, cancellationToken);

        /// <summary>
        /// No filter or paging values are passed, so the result is one unpaged list.
        /// </summary>
        public Task<APIResponse<IList<AccountModel>>> GetDistinctEstimators(CancellationToken cancellationToken) =>
            Get<IList<AccountModel>>("GetDistinctEstimators", null, cancellationToken);

        /// <summary>
        /// No values are sent. The settings come back as a list of AppSettingModel items.
        /// </summary>
        public Task<APIResponse<IList<AppSettingModel>>> GetAppSettings(CancellationToken cancellationToken) =>
            Get<IList<AppSettingModel>>("GetAppSettings", null, cancellationToken);

        /// <summary>
        /// Both strings go in the values object under the keys platform and version. The bool
        /// answer is for that pair of values together.
        /// </summary>
        public Task<APIResponse<bool>> VersionUpdateAvailable(string platform, string version, CancellationToken cancellationToken) =>
            Get<bool>("VersionUpdateAvailable", new { platform, version }, cancellationToken);

        /// <summary>
        /// Registration is a Post with a null body. The token and the devicePlatform enum both
        /// travel in the values object.
        /// </summary>
        public Task<APIResponse<bool>> RegisterPushNotification(string token, DevicePlatformType devicePlatform, CancellationToken cancellationToken) =>
            Post<bool>("RegisterPushNotification", new { token, devicePlatform }, null, cancellationToken);

        /// <summary>
        /// Reads the list of classifications with no values passed.
        /// </summary>
        public Task<APIResponse<IList<UserClassificationModel>>> GetUserClassifications(CancellationToken cancellationToken) =>
            Get<IList<UserClassificationModel>>("GetUserClassifications", null, cancellationToken);

        #endregion

        #region Estimates

        /// <summary>
        /// Reads one estimate as an EstimateSummaryModel, the type that most estimate writes below
        /// also return.
        /// </summary>
        public Task<APIResponse<EstimateSummaryModel>> GetEstimate(int estimateId, CancellationToken cancellationToken) =>
            Get<EstimateSummaryModel>("GetEstimate", new { estimateId }, cancellationToken);

        /// <summary>
        /// The full-model overload; the estimate travels as the body. Because the VIN overload also
        /// takes one reference argument, AddEstimate(null, token) is ambiguous and needs a cast.
        /// </summary>
        public Task<APIResponse<EstimateSummaryModel>> AddEstimate(EstimateModel estimate, CancellationToken cancellationToken) =>
            Post<EstimateSummaryModel>("AddEstimate", null, estimate, cancellationToken);

        /// <summary>
        /// This overload and the VIN-only one both reach AddEstimateFromVin. This one also sends
        /// projectId and siteId beside the VIN, so the new estimate is tied to a project and site.
        /// </summary>
        public Task<APIResponse<EstimateSummaryModel>> AddEstimate(int projectId, int siteId, string vin, CancellationToken cancellationToken) =>
            Post<EstimateSummaryModel>("AddEstimateFromVin", new { projectId, siteId, vin }, null, cancellationToken);

        /// <summary>
        /// Sends only vin to the same operation as the overload above. No project or site is given
        /// here; AssignProjectSiteToEstimate takes those ids later.
        /// </summary>
        public Task<APIResponse<EstimateSummaryModel>> AddEstimate(string vin, CancellationToken cancellationToken) =>
            Post<EstimateSummaryModel>("AddEstimateFromVin", new { vin }, null, cancellationToken);

        /// <summary>
        /// UpdateEstimate has four overloads, and each reaches a different operation. This one
        /// sends the whole estimate model as the body with no values object.
        /// </summary>
        public Task<APIResponse<EstimateSummaryModel>> UpdateEstimate(EstimateModel estimate, CancellationToken cancellationToken) =>
            Put<EstimateSummaryModel>("UpdateEstimate", null, estimate, cancellationToken);

        /// <summary>
        /// The estimate is named by estimateId in the values object, and the settings model goes as
        /// the body.
        /// </summary>
        public Task<APIResponse<EstimateSummaryModel>> UpdateEstimate(int estimateId, EstimateSettingsModel settings, CancellationToken cancellationToken) =>
            Put<EstimateSummaryModel>("UpdateEstimateSettings", new { estimateId }, settings, cancellationToken);

        /// <summary>
        /// Changes the RO status alone. The id and the enum both go in the values object, with a
        /// null body.
        /// </summary>
        public Task<APIResponse<EstimateSummaryModel>> UpdateEstimate(int estimateId, ROStatusType roStatus, CancellationToken cancellationToken) =>
            Put<EstimateSummaryModel>("UpdateEstimateROStatus", new { estimateId, roStatus }, null, cancellationToken);

        /// <summary>
        /// The single-estimate form of UpdateEstimates: both enums travel with the id as values,
        /// and nothing is sent as the body.
        /// </summary>
        public Task<APIResponse<EstimateSummaryModel>> UpdateEstimate(int estimateId, CommissionType commissionType, PaymentType paymentType, CancellationToken cancellationToken) =>
            Put<EstimateSummaryModel>("UpdateEstimateCommissionType", new { estimateId, commissionType, paymentType }, null, cancellationToken);

        /// <summary>
        /// Sets the commission and payment type of several estimates; the result is the ids updated.
        /// </summary>
        public Task<APIResponse<IList<int>>> UpdateEstimates(List<int> estimateIds, CommissionType commissionType, PaymentType paymentType, CancellationToken cancellationToken) =>
            Put<IList<int>>("UpdateEstimates", new { commissionType, paymentType }, estimateIds, cancellationToken);

        /// <summary>
        /// Both values are sent as parameters, and fullVehiclePrice may be null. The result is also
        /// a nullable double, so null is a possible answer as well as a possible input.
        /// </summary>
        public Task<APIResponse<double?>> UpdateEstimateFullVehiclePrice(int estimateId, double? fullVehiclePrice, CancellationToken cancellationToken) =>
            Put<double?>("UpdateEstimateFullVehiclePrice", new { estimateId, fullVehiclePrice }, null, cancellationToken);

        /// <summary>
        /// Only the id is sent, with no desired state. Whether the estimate ends up locked or
        /// unlocked therefore depends on its state before the call.
        /// </summary>
        public Task<APIResponse<EstimateSummaryModel>> ToggleEstimateLocked(int estimateId, CancellationToken cancellationToken) =>
            Put<EstimateSummaryModel>("ToggleEstimateLocked", new { estimateId }, null, cancellationToken);

        /// <summary>
        /// Delete takes no body, so the id alone selects the estimate.
        /// </summary>
        public Task<APIResponse<bool>> DeleteEstimate(int estimateId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteEstimate", new { estimateId }, cancellationToken);

        /// <summary>
        /// Has an Async suffix like the EnsureSuccess calls but is not wrapped in EnsureSuccess.
        /// The caller gets the APIResponse exactly as Get returns it.
        /// </summary>
        public Task<APIResponse<bool>> EstimateExistsAsync(string vin, CancellationToken cancellationToken) =>
            Get<bool>("EstimateExistsAsync", new { vin }, cancellationToken);

        /// <summary>
        /// All three ids go in the values object. The result is an EstimateSummaryModel, whereas
        /// the unassign call below returns only a bool.
        /// </summary>
        public Task<APIResponse<EstimateSummaryModel>> AssignProjectSiteToEstimate(int projectId, int siteId, int estimateId, CancellationToken cancellationToken) =>
            Put<EstimateSummaryModel>("AssignProjectSiteToEstimate", new { projectId, siteId, estimateId }, null, cancellationToken);

        /// <summary>
        /// Needs only the estimate id, since no project or site has to be named in order to detach
        /// them.
        /// </summary>
        public Task<APIResponse<bool>> UnassignProjectSiteFromEstimate(int estimateId, CancellationToken cancellationToken) =>
            Put<bool>("UnassignProjectSiteFromEstimate", new { estimateId }, null, cancellationToken);

        /// <summary>
        /// Lists the estimates that belong to one quote, keyed by quoteId.
        /// </summary>
        public Task<APIResponse<IList<EstimateSummaryModel>>> GetEstimatesByQuote(int quoteId, CancellationToken cancellationToken) =>
            Get<IList<EstimateSummaryModel>>("GetEstimatesByQuote", new { quoteId }, cancellationToken);

        /// <summary>
        /// Paging is by skip and take: skip 40 with take 20 asks for the third page of 20. Nothing
        /// here checks for negative or zero values.
        /// </summary>
        public Task<APIResponse<IList<EstimateSummaryModel>>> GetOwnedEstimates(int skip, int take, CancellationToken cancellationToken) =>
            Get<IList<EstimateSummaryModel>>("GetOwnedEstimates", new { skip, take }, cancellationToken);

        /// <summary>
        /// Uses the same skip and take paging as GetOwnedEstimates, but reaches a different
        /// operation.
        /// </summary>
        public Task<APIResponse<IList<EstimateSummaryModel>>> GetEstimatesForQuotes(int skip, int take, CancellationToken cancellationToken) =>
            Get<IList<EstimateSummaryModel>>("GetEstimatesForQuotes", new { skip, take }, cancellationToken);

        /// <summary>
        /// Takes no paging or filter values, so the whole list comes back in one response.
        /// </summary>
        public Task<APIResponse<IList<EstimateSummaryModel>>> GetTechEstimates(CancellationToken cancellationToken) =>
            Get<IList<EstimateSummaryModel>>("GetTechEstimates", null, cancellationToken);

        /// <summary>
        /// This read uses Post so that the filter model can be sent as the body.
        /// </summary>
        public Task<APIResponse<IList<EstimateListSummaryModel>>> GetEstimatesForList(EstimateFilteredRequestModel request, CancellationToken cancellationToken) =>
            Post<IList<EstimateListSummaryModel>>("GetEstimatesForList", null, request, cancellationToken);

        /// <summary>
        /// Builds the request model with only Skip, Take and TechUnassignedOnly set, so every other
        /// filter property keeps its default. It then posts it to the same operation as the model
        /// overload. For example, (0, 25, true) asks for the first 25 rows with TechUnassignedOnly
        /// set.
        /// </summary>
        public Task<APIResponse<IList<EstimateListSummaryModel>>> GetEstimatesForList(int skip, int take, bool techUnassignedOnly, CancellationToken cancellationToken) =>
            Post<IList<EstimateListSummaryModel>>("GetEstimatesForList", null,
                new EstimateFilteredRequestModel { Skip = skip, Take = take, TechUnassignedOnly = techUnassignedOnly }, cancellationToken);

        /// <summary>
        /// The id goes as a value and the address list as the body. The result type is object, so
        /// there is no typed answer to read.
        /// </summary>
        public Task<APIResponse<object>> EmailEstimate(int estimateId, IList<string> emailAddresses, CancellationToken cancellationToken) =>
            Post<object>("EmailEstimate", new { estimateId }, emailAddresses, cancellationToken);

        /// <summary>
        /// exportType is a plain int, so nothing on this side limits it to known export kinds.
        /// </summary>
        public Task<APIResponse<bool>> WorkFileSubmit(int estimateId, int exportType, CancellationToken cancellationToken) =>
            Post<bool>("WorkFileSubmit", new { estimateId, exportType }, null, cancellationToken);

        /// <summary>
        /// Same values as WorkFileSubmit, with a list of contact ids added as the body.
        /// </summary>
        public Task<APIResponse<bool>> WorkFileSubmitEmail(int estimateId, int exportType, List<int> contactIds, CancellationToken cancellationToken) =>
            Post<bool>("WorkFileSubmitEmail", new { estimateId, exportType }, contactIds, cancellationToken);

        /// <summary>
        /// Reads the insurance record attached to one estimate.
        /// </summary>
        public Task<APIResponse<InsuranceModel>> GetInsurance(int estimateId, CancellationToken cancellationToken) =>
            Get<InsuranceModel>("GetInsurance", new { estimateId }, cancellationToken);

        /// <summary>
        /// Both the add and the update name the estimate by id in the values and carry the
        /// insurance model as the body. Only the operation name and the verb differ.
        /// </summary>
        public Task<APIResponse<InsuranceModel>> AddInsurance(int estimateId, InsuranceModel insurance, CancellationToken cancellationToken) =>
            Post<InsuranceModel>("AddInsurance", new { estimateId }, insurance, cancellationToken);

        /// <summary>
        /// Uses Put with the same arguments that AddInsurance posts.
        /// </summary>
        public Task<APIResponse<InsuranceModel>> UpdateInsurance(int estimateId, InsuranceModel insurance, CancellationToken cancellationToken) =>
            Put<InsuranceModel>("UpdateInsurance", new { estimateId }, insurance, cancellationToken);

        /// <summary>
        /// The estimate as a PDF.
        /// </summary>
        public Task<APIResponse<byte[]>> GetEstimateReport(int estimateId, bool includePhotos, CancellationToken cancellationToken) =>
            Get<byte[]>("GetEstimateReport", new { estimateId, includePhotos }, cancellationToken);

        /// <summary>
        /// Returns all items of one estimate; GetEstimateItem below reads a single item by its own
        /// id.
        /// </summary>
        public Task<APIResponse<IList<EstimateItemModel>>> GetEstimateItems(int estimateId, CancellationToken cancellationToken) =>
            Get<IList<EstimateItemModel>>("GetEstimateItems", new { estimateId }, cancellationToken);

        /// <summary>
        /// Keyed by estimateItemId alone, with no estimate id passed.
        /// </summary>
        public Task<APIResponse<EstimateItemModel>> GetEstimateItem(int estimateItemId, CancellationToken cancellationToken) =>
            Get<EstimateItemModel>("GetEstimateItem", new { estimateItemId }, cancellationToken);

        /// <summary>
        /// The newest item of the estimate on this vehicle panel; no result when there is none.
        /// </summary>
        public Task<APIResponse<EstimateItemModel>> GetLatestEstimateItem(int estimateId, int vehiclePanelId, CancellationToken cancellationToken) =>
            Get<EstimateItemModel>("GetLatestEstimateItem", new { estimateId, vehiclePanelId }, cancellationToken);

        /// <summary>
        /// Creates an item for a panel on an estimate with a null body. Both ids travel as values.
        /// </summary>
        public Task<APIResponse<EstimateItemModel>> AddEstimateItem(int estimateId, int vehiclePanelId, CancellationToken cancellationToken) =>
            Post<EstimateItemModel>("AddEstimateItem", new { estimateId, vehiclePanelId }, null, cancellationToken);

        /// <summary>
        /// The flag is sent as given, so the same call can set it or clear it.
        /// </summary>
        public Task<APIResponse<bool>> SetEstimateItemNoDamage(int estimateId, int estimateItemId, bool noDamage, CancellationToken cancellationToken) =>
            Put<bool>("SetEstimateItemNoDamage", new { estimateId, estimateItemId, noDamage }, null, cancellationToken);

        /// <summary>
        /// All six values go in the values object, with no body. Either hours value may be null,
        /// and typeOfDamage is a plain int with no range check here. Unlike
        /// SetEstimateItemNoDamage, this returns the item rather than a bool.
        /// </summary>
        public Task<APIResponse<EstimateItemModel>> SetEstimateItemRepairHours(int estimateId, int estimateItemId, double? repairBodyLaborHours, double? repairPaintLaborHours, bool blend, int typeOfDamage, CancellationToken cancellationToken) =>
            Put<EstimateItemModel>("SetEstimateItemRepairHours", new { estimateId, estimateItemId, repairBodyLaborHours, repairPaintLaborHours, blend, typeOfDamage }, null, cancellationToken);

        /// <summary>
        /// Removes every repair operation of the item.
        /// </summary>
        public Task<APIResponse<bool>> ClearEstimateItemOperations(int estimateId, int estimateItemId, CancellationToken cancellationToken) =>
            Put<bool>("ClearEstimateItemOperations", new { estimateId, estimateItemId }, null, cancellationToken);

        #endregion

        #region Notes

        /// <summary>
        /// Notes are selected by three values together: containerId, noteType and entityId.
        /// </summary>
        public Task<APIResponse<IList<NoteModel>>> GetNotes(int containerId, NoteType noteType, int entityId, CancellationToken cancellationToken) =>
            Get<IList<NoteModel>>("GetNotes", new { containerId, noteType, entityId }, cancellationToken);

        /// <summary>
        /// Here only estimateId names the owner of the note, while GetNotes needs container, type
        /// and entity.
        /// </summary>
        public Task<APIResponse<NoteModel>> AddNote(int estimateId, NoteModel note, CancellationToken cancellationToken) =>
            Post<NoteModel>("AddNote", new { estimateId }, note, cancellationToken);

        #endregion

        #region Photos and signatures

        /// <summary>
        /// The four photo lists share one shape, an estimate id in and a list out. They differ only
        /// in the operation name.
        /// </summary>
        public Task<APIResponse<IList<PhotoModel>>> GetPhotosStandard(int estimateId, CancellationToken cancellationToken) =>
            Get<IList<PhotoModel>>("GetPhotosStandard", new { estimateId }, cancellationToken);

        /// <summary>
        /// Same shape as GetPhotosStandard, but reaches the related-damage operation.
        /// </summary>
        public Task<APIResponse<IList<PhotoModel>>> GetPhotosRelatedDamage(int estimateId, CancellationToken cancellationToken) =>
            Get<IList<PhotoModel>>("GetPhotosRelatedDamage", new { estimateId }, cancellationToken);

        /// <summary>
        /// Same shape again, reaching the unrelated-damage operation.
        /// </summary>
        public Task<APIResponse<IList<PhotoModel>>> GetPhotosUnrelatedDamage(int estimateId, CancellationToken cancellationToken) =>
            Get<IList<PhotoModel>>("GetPhotosUnrelatedDamage", new { estimateId }, cancellationToken);

        /// <summary>
        /// Same shape again, reaching the panel photo operation.
        /// </summary>
        public Task<APIResponse<IList<PhotoModel>>> GetPhotosPanels(int estimateId, CancellationToken cancellationToken) =>
            Get<IList<PhotoModel>>("GetPhotosPanels", new { estimateId }, cancellationToken);

        /// <summary>
        /// Reads one photo by its own id, with no estimate id passed.
        /// </summary>
        public Task<APIResponse<PhotoModel>> GetPhoto(int photoId, CancellationToken cancellationToken) =>
            Get<PhotoModel>("GetPhoto", new { photoId }, cancellationToken);

        /// <summary>
        /// photoName goes in the values object. The body is an anonymous object with members photo,
        /// originalPhoto and markedUpPhoto, named after the parameters, so renaming a parameter
        /// also renames that body member.
        /// </summary>
        public Task<APIResponse<PhotoModel>> AddPhoto(PhotoModel photo, string photoName, byte[] originalPhoto, byte[] markedUpPhoto, CancellationToken cancellationToken) =>
            Post<PhotoModel>("AddPhoto", new { photoName }, new { photo, originalPhoto, markedUpPhoto }, cancellationToken);

        /// <summary>
        /// Unlike AddPhoto, the ids and the name travel as values and the body holds only the two
        /// byte arrays, with no PhotoModel.
        /// </summary>
        public Task<APIResponse<PhotoModel>> UpdatePhoto(int estimateId, int photoId, string photoName, byte[] originalPhoto, byte[] markedUpPhoto, CancellationToken cancellationToken) =>
            Put<PhotoModel>("UpdatePhoto", new { estimateId, photoId, photoName }, new { originalPhoto, markedUpPhoto }, cancellationToken);

        /// <summary>
        /// relatedDamage is a nullable bool, so three states can be sent: true, false or null.
        /// </summary>
        public Task<APIResponse<PhotoModel>> SetPhotoRelatedDamage(int estimateId, int photoId, bool? relatedDamage, CancellationToken cancellationToken) =>
            Put<PhotoModel>("SetPhotoRelatedDamage", new { estimateId, photoId, relatedDamage }, null, cancellationToken);

        /// <summary>
        /// Only the photo id is sent; no estimate id accompanies it.
        /// </summary>
        public Task<APIResponse<bool>> DeletePhoto(int photoId, CancellationToken cancellationToken) =>
            Delete<bool>("DeletePhoto", new { photoId }, cancellationToken);

        /// <summary>
        /// Stores the signature image; the result is where it can be read.
        /// </summary>
        public Task<APIResponse<string>> AddSignature(int estimateId, byte[] signatureImage, CancellationToken cancellationToken) =>
            Post<string>("AddSignature", new { estimateId }, signatureImage, cancellationToken);

        /// <summary>
        /// No body is sent; the estimate id alone selects the signature to remove.
        /// </summary>
        public Task<APIResponse<bool>> DeleteSignature(int estimateId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteSignature", new { estimateId }, cancellationToken);

        /// <summary>
        /// Same shape as AddSignature but keyed by quoteId, with the image bytes as the body.
        /// </summary>
        public Task<APIResponse<string>> AddSignatureToQuote(int quoteId, byte[] signatureImage, CancellationToken cancellationToken) =>
            Post<string>("AddSignatureToQuote", new { quoteId }, signatureImage, cancellationToken);

        #endregion

        #region Contacts

        /// <summary>
        /// Reads the contact list with no values passed.
        /// </summary>
        public Task<APIResponse<IList<ContactModel>>> GetContacts(CancellationToken cancellationToken) =>
            Get<IList<ContactModel>>("GetContacts", null, cancellationToken);

        /// <summary>
        /// Another unfiltered contact read, reaching its own operation.
        /// </summary>
        public Task<APIResponse<IList<ContactModel>>> GetAccountOrOwnerContacts(CancellationToken cancellationToken) =>
            Get<IList<ContactModel>>("GetAccountOrOwnerContacts", null, cancellationToken);

        /// <summary>
        /// Posts the whole contact as the body to AddContact.
        /// </summary>
        public Task<APIResponse<ContactModel>> AddContact(ContactModel contact, CancellationToken cancellationToken) =>
            Post<ContactModel>("AddContact", null, contact, cancellationToken);

        /// <summary>
        /// Puts the whole model to UpdateContact. SaveContact below posts the same model type to
        /// its own operation instead.
        /// </summary>
        public Task<APIResponse<ContactModel>> UpdateContact(ContactModel contact, CancellationToken cancellationToken) =>
            Put<ContactModel>("UpdateContact", null, contact, cancellationToken);

        /// <summary>
        /// Adds the contact when it has no id yet, otherwise updates it.
        /// </summary>
        public Task<APIResponse<ContactModel>> SaveContact(ContactModel contact, CancellationToken cancellationToken) =>
            Post<ContactModel>("SaveContact", null, contact, cancellationToken);

        /// <summary>
        /// Removes a contact by contactId. Estimate and project site links are removed by their own
        /// delete calls below.
        /// </summary>
        public Task<APIResponse<bool>> DeleteContact(int contactId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteContact", new { contactId }, cancellationToken);

        /// <summary>
        /// Reads the list of contact types with no values passed.
        /// </summary>
        public Task<APIResponse<IList<ContactTypeModel>>> GetContactTypes(CancellationToken cancellationToken) =>
            Get<IList<ContactTypeModel>>("GetContactTypes", null, cancellationToken);

        /// <summary>
        /// Reads the contact links of one estimate.
        /// </summary>
        public Task<APIResponse<IList<EstimateContactModel>>> GetEstimateContacts(int estimateId, CancellationToken cancellationToken) =>
            Get<IList<EstimateContactModel>>("GetEstimateContacts", new { estimateId }, cancellationToken);

        /// <summary>
        /// Posts the link model whole; no separate estimate id is passed beside it.
        /// </summary>
        public Task<APIResponse<EstimateContactModel>> AddEstimateContact(EstimateContactModel estimateContact, CancellationToken cancellationToken) =>
            Post<EstimateContactModel>("AddEstimateContact", null, estimateContact, cancellationToken);

        /// <summary>
        /// Puts the link model whole to UpdateEstimateContact.
        /// </summary>
        public Task<APIResponse<EstimateContactModel>> UpdateEstimateContact(EstimateContactModel estimateContact, CancellationToken cancellationToken) =>
            Put<EstimateContactModel>("UpdateEstimateContact", null, estimateContact, cancellationToken);

        /// <summary>
        /// Takes the id of the estimate-contact link, not the contact id that DeleteContact uses.
        /// </summary>
        public Task<APIResponse<bool>> DeleteEstimateContact(int estimateContactId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteEstimateContact", new { estimateContactId }, cancellationToken);

        /// <summary>
        /// Project site contacts are keyed by projectId and siteId together.
        /// </summary>
        public Task<APIResponse<IList<ProjectSiteContactModel>>> GetProjectSiteContacts(int projectId, int siteId, CancellationToken cancellationToken) =>
            Get<IList<ProjectSiteContactModel>>("GetProjectSiteContacts", new { projectId, siteId }, cancellationToken);

        /// <summary>
        /// The model goes as the body, with no separate project or site values.
        /// </summary>
        public Task<APIResponse<ProjectSiteContactModel>> AddProjectSiteContact(ProjectSiteContactModel model, CancellationToken cancellationToken) =>
            Post<ProjectSiteContactModel>("AddProjectSiteContact", null, model, cancellationToken);

        /// <summary>
        /// Removal needs all three ids, so the link is named by project, site and contact together.
        /// </summary>
        public Task<APIResponse<bool>> DeleteProjectSiteContact(int projectId, int siteId, int contactId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteProjectSiteContact", new { projectId, siteId, contactId }, cancellationToken);

        /// <summary>
        /// Reads one contact by its id.
        /// </summary>
        public Task<APIResponse<ContactModel>> GetContact(int contactId, CancellationToken cancellationToken) =>
            Get<ContactModel>("GetContact", new { contactId }, cancellationToken);

        #endregion

        #region Projects, sites and their users

        /// <summary>
        /// Reads every project with no paging, unlike GetProjectsAsync below.
        /// </summary>
        public Task<APIResponse<IList<ProjectModel>>> GetProjects(CancellationToken cancellationToken) =>
            Get<IList<ProjectModel>>("GetProjects", null, cancellationToken);

        /// <summary>
        /// Reads one project by projectId.
        /// </summary>
        public Task<APIResponse<ProjectModel>> GetProject(int projectId, CancellationToken cancellationToken) =>
            Get<ProjectModel>("GetProject", new { projectId }, cancellationToken);

        /// <summary>
        /// Posts the whole project model as the body.
        /// </summary>
        public Task<APIResponse<ProjectModel>> AddProject(ProjectModel model, CancellationToken cancellationToken) =>
            Post<ProjectModel>("AddProject", null, model, cancellationToken);

        /// <summary>
        /// Puts the whole model, with no separate id value.
        /// </summary>
        public Task<APIResponse<ProjectModel>> UpdateProject(ProjectModel model, CancellationToken cancellationToken) =>
            Put<ProjectModel>("UpdateProject", null, model, cancellationToken);

        /// <summary>
        /// Deletes by id alone, with no body.
        /// </summary>
        public Task<APIResponse<bool>> DeleteProject(int projectId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteProject", new { projectId }, cancellationToken);

        /// <summary>
        /// Reads a site by its id, with no project id passed.
        /// </summary>
        public Task<APIResponse<SiteModel>> GetSite(int siteId, CancellationToken cancellationToken) =>
            Get<SiteModel>("GetSite", new { siteId }, cancellationToken);

        /// <summary>
        /// Lists the sites of one project.
        /// </summary>
        public Task<APIResponse<IList<SiteModel>>> GetSites(int projectId, CancellationToken cancellationToken) =>
            Get<IList<SiteModel>>("GetSites", new { projectId }, cancellationToken);

        /// <summary>
        /// The site model goes whole as the body.
        /// </summary>
        public Task<APIResponse<SiteModel>> AddSite(SiteModel model, CancellationToken cancellationToken) =>
            Post<SiteModel>("AddSite", null, model, cancellationToken);

        /// <summary>
        /// Puts the site model whole.
        /// </summary>
        public Task<APIResponse<SiteModel>> UpdateSite(SiteModel model, CancellationToken cancellationToken) =>
            Put<SiteModel>("UpdateSite", null, model, cancellationToken);

        /// <summary>
        /// Deletes by siteId alone.
        /// </summary>
        public Task<APIResponse<bool>> DeleteSite(int siteId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteSite", new { siteId }, cancellationToken);

        /// <summary>
        /// The two GetIsSiteManager overloads reach one operation. This one sends projectId and
        /// siteId, while the other sends only projectId.
        /// </summary>
        public Task<APIResponse<bool>> GetIsSiteManager(int projectId, int siteId, CancellationToken cancellationToken) =>
            Get<bool>("GetIsSiteManager", new { projectId, siteId }, cancellationToken);

        /// <summary>
        /// Sends projectId without siteId to the same operation as the overload above.
        /// </summary>
        public Task<APIResponse<bool>> GetIsSiteManager(int projectId, CancellationToken cancellationToken) =>
            Get<bool>("GetIsSiteManager", new { projectId }, cancellationToken);

        /// <summary>
        /// Gives a ProjectSiteRoleType for the project; the next call does the same for a single
        /// site.
        /// </summary>
        public Task<APIResponse<ProjectSiteRoleType>> GetProjectRole(int projectId, CancellationToken cancellationToken) =>
            Get<ProjectSiteRoleType>("GetProjectRole", new { projectId }, cancellationToken);

        /// <summary>
        /// Sends both ids, to GetProjectSiteRole rather than GetProjectRole.
        /// </summary>
        public Task<APIResponse<ProjectSiteRoleType>> GetProjectSiteRole(int projectId, int siteId, CancellationToken cancellationToken) =>
            Get<ProjectSiteRoleType>("GetProjectSiteRole", new { projectId, siteId }, cancellationToken);

        /// <summary>
        /// Lists the account links of a project; the next call narrows the list to one site.
        /// </summary>
        public Task<APIResponse<IList<ProjectSiteAccountModel>>> GetProjectAccounts(int projectId, CancellationToken cancellationToken) =>
            Get<IList<ProjectSiteAccountModel>>("GetProjectAccounts", new { projectId }, cancellationToken);

        /// <summary>
        /// This overload sends project and site ids. The invite-status overload goes to its own
        /// operation.
        /// </summary>
        public Task<APIResponse<IList<ProjectSiteAccountModel>>> GetProjectSiteAccounts(int projectId, int siteId, CancellationToken cancellationToken) =>
            Get<IList<ProjectSiteAccountModel>>("GetProjectSiteAccounts", new { projectId, siteId }, cancellationToken);

        /// <summary>
        /// The signed-in account's project site invites in this state.
        /// </summary>
        public Task<APIResponse<IList<ProjectSiteAccountModel>>> GetProjectSiteAccounts(InviteStatusType inviteStatus, CancellationToken cancellationToken) =>
            Get<IList<ProjectSiteAccountModel>>("GetProjectSiteAccountsByInviteStatus", new { inviteStatus }, cancellationToken);

        /// <summary>
        /// Puts the link model whole, with no separate ids.
        /// </summary>
        public Task<APIResponse<ProjectSiteAccountModel>> UpdateProjectSiteAccount(ProjectSiteAccountModel model, CancellationToken cancellationToken) =>
            Put<ProjectSiteAccountModel>("UpdateProjectSiteAccount", null, model, cancellationToken);

        /// <summary>
        /// Three ids name the membership at site level, while DeleteProjectAccount below needs only
        /// the project and the account.
        /// </summary>
        public Task<APIResponse<bool>> DeleteProjectSiteAccount(int projectId, int siteId, int accountId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteProjectSiteAccount", new { projectId, siteId, accountId }, cancellationToken);

        /// <summary>
        /// Removes the account from the project itself, without naming a site.
        /// </summary>
        public Task<APIResponse<bool>> DeleteProjectAccount(int projectId, int accountId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteProjectAccount", new { projectId, accountId }, cancellationToken);

        /// <summary>
        /// Reads the invite for one account in one project.
        /// </summary>
        public Task<APIResponse<InviteProjectSiteAccountModel>> GetInviteProjectSiteAccount(int projectId, int accountId, CancellationToken cancellationToken) =>
            Get<InviteProjectSiteAccountModel>("GetInviteProjectSiteAccount", new { projectId, accountId }, cancellationToken);

        /// <summary>
        /// projectId goes in the values object and the invite model as the body.
        /// </summary>
        public Task<APIResponse<InviteProjectSiteAccountModel>> AddInviteProjectSiteAccount(int projectId, InviteProjectSiteAccountModel model, CancellationToken cancellationToken) =>
            Post<InviteProjectSiteAccountModel>("AddInviteProjectSiteAccount", new { projectId }, model, cancellationToken);

        /// <summary>
        /// Same arguments as the add, sent with Put to the update operation.
        /// </summary>
        public Task<APIResponse<InviteProjectSiteAccountModel>> UpdateInviteProjectSiteAccount(int projectId, InviteProjectSiteAccountModel model, CancellationToken cancellationToken) =>
            Put<InviteProjectSiteAccountModel>("UpdateInviteProjectSiteAccount", new { projectId }, model, cancellationToken);

        /// <summary>
        /// The task from Get is handed to EnsureSuccess, and EnsureSuccess's task is what is
        /// returned. All three paging values are nullable, so any of them may be passed as null.
        /// </summary>
        public Task<APIResponse<IList<ProjectModel>>> GetProjectsAsync(string projectNumberStartsWith, int? projectPage, int? projectPageSize, int? projectSort, CancellationToken cancellationToken) =>
            EnsureSuccess(Get<IList<ProjectModel>>("GetProjectsAsync", new { projectNumberStartsWith, projectPage, projectPageSize, projectSort }, cancellationToken));

        /// <summary>
        /// Looks a project up by its string number rather than its int id, through EnsureSuccess.
        /// </summary>
        public Task<APIResponse<ProjectModel>> GetProjectByProjectNumberAsync(string projectNumber, CancellationToken cancellationToken) =>
            EnsureSuccess(Get<ProjectModel>("GetProjectByProjectNumberAsync", new { projectNumber }, cancellationToken));

        /// <summary>
        /// Despite the method name, the lookup value is the string siteNumber, and that is the key
        /// placed in the values object.
        /// </summary>
        public Task<APIResponse<SiteModel>> GetSiteBySiteIdAsync(string siteNumber, CancellationToken cancellationToken) =>
            EnsureSuccess(Get<SiteModel>("GetSiteBySiteIdAsync", new { siteNumber }, cancellationToken));

        /// <summary>
        /// Here page and pageSize are required ints while projectId and sort are nullable, unlike
        /// GetProjectsAsync, where all the paging values are nullable.
        /// </summary>
        public Task<APIResponse<IList<SiteModel>>> GetSitesAsync(string siteNumberStartsWith, int? projectId, string siteName, int page, int pageSize, int? sort, CancellationToken cancellationToken) =>
            EnsureSuccess(Get<IList<SiteModel>>("GetSitesAsync", new { siteNumberStartsWith, projectId, siteName, page, pageSize, sort }, cancellationToken));

        /// <summary>
        /// Takes no token parameter: the token is read from request.CancellationToken, and the same
        /// request object is passed as the body.
        /// </summary>
        public Task<APIResponse<IList<ProjectSiteAccountModel>>> SearchProjectSiteAccounts(ProjectSiteAccountsSearchSiteRequest request) =>
            EnsureSuccess(Post<IList<ProjectSiteAccountModel>>("SearchProjectSiteAccounts", null, request, request.CancellationToken));

        /// <summary>
        /// Same operation as the overload above with a different request type. The compiler picks
        /// between them by the request's static type.
        /// </summary>
        public Task<APIResponse<IList<ProjectSiteAccountModel>>> SearchProjectSiteAccounts(ProjectSiteAccountsSearchEmployeeCodeRequest request) =>
            EnsureSuccess(Post<IList<ProjectSiteAccountModel>>("SearchProjectSiteAccounts", null, request, request.CancellationToken));

        #endregion

        #region Techs and commissions

        /// <summary>
        /// Reads the tech accounts with no values passed.
        /// </summary>
        public Task<APIResponse<IList<AccountModel>>> GetTechs(CancellationToken cancellationToken) =>
            Get<IList<AccountModel>>("GetTechs", null, cancellationToken);

        /// <summary>
        /// Lists the techs of one estimate as EstimateTechModel items rather than accounts.
        /// </summary>
        public Task<APIResponse<IList<EstimateTechModel>>> GetTechsForEstimate(int estimateId, CancellationToken cancellationToken) =>
            Get<IList<EstimateTechModel>>("GetTechsForEstimate", new { estimateId }, cancellationToken);

        /// <summary>
        /// Assignments for a whole estimate; the next call narrows them to one account.
        /// </summary>
        public Task<APIResponse<IList<TechAssignmentModel>>> GetTechAssignmentsByEstimate(int estimateId, CancellationToken cancellationToken) =>
            Get<IList<TechAssignmentModel>>("GetTechAssignmentsByEstimate", new { estimateId }, cancellationToken);

        /// <summary>
        /// Sends both ids, estimateId and accountId.
        /// </summary>
        public Task<APIResponse<IList<TechAssignmentModel>>> GetTechAssignmentsByEstimateAndAccount(int estimateId, int accountId, CancellationToken cancellationToken) =>
            Get<IList<TechAssignmentModel>>("GetTechAssignmentsByEstimateAndAccount", new { estimateId, accountId }, cancellationToken);

        /// <summary>
        /// Reads the commissions of one estimate.
        /// </summary>
        public Task<APIResponse<IList<TechCommissionModel>>> GetTechCommissionsByEstimate(int estimateId, CancellationToken cancellationToken) =>
            Get<IList<TechCommissionModel>>("GetTechCommissionsByEstimate", new { estimateId }, cancellationToken);

        /// <summary>
        /// Posts the whole list as the body and gets a list back. PutAllTechCommissions below does
        /// the same with Put.
        /// </summary>
        public Task<APIResponse<IList<TechCommissionModel>>> PostAllTechCommissions(List<TechCommissionModel> models, CancellationToken cancellationToken) =>
            Post<IList<TechCommissionModel>>("PostAllTechCommissions", null, models, cancellationToken);

        /// <summary>
        /// Same list in and out as the Post form, sent with Put.
        /// </summary>
        public Task<APIResponse<IList<TechCommissionModel>>> PutAllTechCommissions(List<TechCommissionModel> models, CancellationToken cancellationToken) =>
            Put<IList<TechCommissionModel>>("PutAllTechCommissions", null, models, cancellationToken);

        /// <summary>
        /// Only one commission id is sent. The call below removes all of one estimate's commissions
        /// and assignments at once.
        /// </summary>
        public Task<APIResponse<bool>> DeleteTechCommission(int id, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteTechCommission", new { id }, cancellationToken);

        /// <summary>
        /// Clears commissions and assignments together for one estimate id.
        /// </summary>
        public Task<APIResponse<bool>> DeleteTechCommissionAndTechAssignmentsByEstimate(int estimateId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteTechCommissionAndTechAssignmentsByEstimate", new { estimateId }, cancellationToken);

        /// <summary>
        /// Both dates are nullable DateTimeOffset values, so either may be null. The call goes
        /// through EnsureSuccess.
        /// </summary>
        public Task<APIResponse<IList<TechCommissionModel>>> GetTechCommissionsAsync(DateTimeOffset? startDate, DateTimeOffset? endDate, CancellationToken cancellationToken) =>
            EnsureSuccess(Get<IList<TechCommissionModel>>("GetTechCommissionsAsync", new { startDate, endDate }, cancellationToken));

        #endregion

        #region Invoices, payables and quotes

        /// <summary>
        /// Posts the invoice model whole.
        /// </summary>
        public Task<APIResponse<InvoiceModel>> AddInvoice(InvoiceModel invoiceModel, CancellationToken cancellationToken) =>
            Post<InvoiceModel>("AddInvoice", null, invoiceModel, cancellationToken);

        /// <summary>
        /// Puts the invoice model whole.
        /// </summary>
        public Task<APIResponse<InvoiceModel>> UpdateInvoice(InvoiceModel invoiceModel, CancellationToken cancellationToken) =>
            Put<InvoiceModel>("UpdateInvoice", null, invoiceModel, cancellationToken);

        /// <summary>
        /// Sends several invoices as one list body and gets a list back.
        /// </summary>
        public Task<APIResponse<IList<InvoiceModel>>> AddInvoices(List<InvoiceModel> models, CancellationToken cancellationToken) =>
            Post<IList<InvoiceModel>>("AddInvoices", null, models, cancellationToken);

        /// <summary>
        /// Posts an invoice model as the body, so the invoice need not be stored first. The result
        /// is an InvoicePreview.
        /// </summary>
        public Task<APIResponse<InvoicePreview>> GetInvoicePdfPreview(InvoiceModel invoiceModel, CancellationToken cancellationToken) =>
            Post<InvoicePreview>("GetInvoicePdfPreview", null, invoiceModel, cancellationToken);

        /// <summary>
        /// The plain pay and void calls, like this one, take id, return bool and are not wrapped.
        /// The Async forms below take invoiceId, return InvoiceModel and go through EnsureSuccess.
        /// </summary>
        public Task<APIResponse<bool>> PayInvoiceInFull(int id, CancellationToken cancellationToken) =>
            Post<bool>("PayInvoiceInFull", new { id }, null, cancellationToken);

        /// <summary>
        /// amount and paymentDate go in the values object, whereas PayInvoiceInPartAsync sends a
        /// PayInvoicePartModel as the body.
        /// </summary>
        public Task<APIResponse<InvoiceModel>> PayInvoiceInPart(int id, double amount, DateTimeOffset paymentDate, CancellationToken cancellationToken) =>
            Post<InvoiceModel>("PayInvoiceInPart", new { id, amount, paymentDate }, null, cancellationToken);

        /// <summary>
        /// The result is the number of invoices paid.
        /// </summary>
        public Task<APIResponse<int>> PayInvoicesInFull(IEnumerable<int> ids, CancellationToken cancellationToken) =>
            Post<int>("PayInvoicesInFull", null, ids, cancellationToken);

        /// <summary>
        /// Same shape as PayInvoiceInFull, for a payable id.
        /// </summary>
        public Task<APIResponse<bool>> PayPayableInFull(int id, CancellationToken cancellationToken) =>
            Post<bool>("PayPayableInFull", new { id }, null, cancellationToken);

        /// <summary>
        /// Posts the id with a null body and returns a bool, unlike VoidInvoiceAsync, which returns
        /// the invoice.
        /// </summary>
        public Task<APIResponse<bool>> VoidInvoice(int id, CancellationToken cancellationToken) =>
            Post<bool>("VoidInvoice", new { id }, null, cancellationToken);

        /// <summary>
        /// Reads one invoice through EnsureSuccess.
        /// </summary>
        public Task<APIResponse<InvoiceModel>> GetInvoiceAsync(int invoiceId, CancellationToken cancellationToken) =>
            EnsureSuccess(Get<InvoiceModel>("GetInvoiceAsync", new { invoiceId }, cancellationToken));

        /// <summary>
        /// Lists the invoices of one quote through EnsureSuccess.
        /// </summary>
        public Task<APIResponse<IList<InvoiceModel>>> GetAllInvoicesByQuoteAsync(int quoteId, CancellationToken cancellationToken) =>
            EnsureSuccess(Get<IList<InvoiceModel>>("GetAllInvoicesByQuoteAsync", new { quoteId }, cancellationToken));

        /// <summary>
        /// Returns a PagedResultModel of PagedSummaryInvoice and InvoiceSummaryModel rows.
        /// SearchInvoicesAsync takes the same request and returns a plain list of InvoiceModel.
        /// </summary>
        public Task<APIResponse<PagedResultModel<PagedSummaryInvoice, InvoiceSummaryModel>>> SearchInvoiceSummariesAsync(InvoicesSearchRequest request, CancellationToken cancellationToken) =>
            EnsureSuccess(Post<PagedResultModel<PagedSummaryInvoice, InvoiceSummaryModel>>("SearchInvoiceSummariesAsync", null, request, cancellationToken));

        /// <summary>
        /// Same request as the summary search, but the result is an unpaged list of full invoices.
        /// </summary>
        public Task<APIResponse<IList<InvoiceModel>>> SearchInvoicesAsync(InvoicesSearchRequest request, CancellationToken cancellationToken) =>
            EnsureSuccess(Post<IList<InvoiceModel>>("SearchInvoicesAsync", null, request, cancellationToken));

        /// <summary>
        /// Returns the invoice rather than a bool, through EnsureSuccess.
        /// </summary>
        public Task<APIResponse<InvoiceModel>> PayInvoiceInFullAsync(int invoiceId, CancellationToken cancellationToken) =>
            EnsureSuccess(Post<InvoiceModel>("PayInvoiceInFullAsync", new { invoiceId }, null, cancellationToken));

        /// <summary>
        /// invoiceId goes as a value and the payment model as the body.
        /// </summary>
        public Task<APIResponse<InvoiceModel>> PayInvoiceInPartAsync(int invoiceId, PayInvoicePartModel payment, CancellationToken cancellationToken) =>
            EnsureSuccess(Post<InvoiceModel>("PayInvoiceInPartAsync", new { invoiceId }, payment, cancellationToken));

        /// <summary>
        /// The void form that returns the invoice, through EnsureSuccess.
        /// </summary>
        public Task<APIResponse<InvoiceModel>> VoidInvoiceAsync(int invoiceId, CancellationToken cancellationToken) =>
            EnsureSuccess(Post<InvoiceModel>("VoidInvoiceAsync", new { invoiceId }, null, cancellationToken));

        /// <summary>
        /// Previews a stored invoice by id, unlike GetInvoicePdfPreview, which posts a model.
        /// </summary>
        public Task<APIResponse<InvoicePreview>> GetInvoicePreviewAsync(int invoiceId, CancellationToken cancellationToken) =>
            EnsureSuccess(Get<InvoicePreview>("GetInvoicePreviewAsync", new { invoiceId }, cancellationToken));

        /// <summary>
        /// The address of the invoice's PDF, or null when the server has none.
        /// </summary>
        public async Task<string> DownloadInvoicePdf(int invoiceId, CancellationToken cancellationToken) =>
            (await Get<string>("DownloadInvoicePdf", new { invoiceId }, cancellationToken).ConfigureAwait(false)).Result;

        /// <summary>
        /// A read sent with Post so that the request model can be the body.
        /// </summary>
        public Task<APIResponse<IList<PayableModel>>> GetPayablesAsync(PayablesRequest request, CancellationToken cancellationToken) =>
            EnsureSuccess(Post<IList<PayableModel>>("GetPayablesAsync", null, request, cancellationToken));

        /// <summary>
        /// Like SearchProjectSiteAccounts, this takes its token from the request object.
        /// </summary>
        public Task<APIResponse<IList<QuoteSummaryModel>>> SearchQuotesSummariesAsync(QuoteSearchRequest request) =>
            EnsureSuccess(Post<IList<QuoteSummaryModel>>("SearchQuotesSummariesAsync", null, request, request.CancellationToken));

        /// <summary>
        /// Reads a quote by id; the next call reaches the draft operation instead.
        /// </summary>
        public Task<APIResponse<QuoteModel>> GetQuoteAsync(int id, CancellationToken cancellationToken) =>
            EnsureSuccess(Get<QuoteModel>("GetQuoteAsync", new { id }, cancellationToken));

        /// <summary>
        /// Same id shape as GetQuoteAsync, but reaches GetDraftQuoteAsync.
        /// </summary>
        public Task<APIResponse<QuoteModel>> GetDraftQuoteAsync(int id, CancellationToken cancellationToken) =>
            EnsureSuccess(Get<QuoteModel>("GetDraftQuoteAsync", new { id }, cancellationToken));

        /// <summary>
        /// The id list goes as the body and not as a value, so any number of ids can be sent.
        /// </summary>
        public Task<APIResponse<IList<InvoiceSummaryModel>>> GetInvoiceSummaries(List<int> invoiceIds, CancellationToken cancellationToken) =>
            Post<IList<InvoiceSummaryModel>>("GetInvoiceSummaries", null, invoiceIds, cancellationToken);

        /// <summary>
        /// Same shape as EmailEstimate: the id as a value, the addresses as the body, and an object
        /// result.
        /// </summary>
        public Task<APIResponse<object>> EmailInvoice(int invoiceId, IList<string> emailAddresses, CancellationToken cancellationToken) =>
            Post<object>("EmailInvoice", new { invoiceId }, emailAddresses, cancellationToken);

        /// <summary>
        /// The invoice the estimate's repair operations would make, not stored.
        /// </summary>
        public Task<APIResponse<InvoiceModel>> PreviewInvoiceFromEstimate(int estimateId, CancellationToken cancellationToken) =>
            Get<InvoiceModel>("PreviewInvoiceFromEstimate", new { estimateId }, cancellationToken);

        /// <summary>
        /// The invoice the chosen repair operations (per estimate item id) would make, not stored.
        /// </summary>
        public Task<APIResponse<InvoiceModel>> PreviewInvoiceFromEstimateItems(Dictionary<int, SelectedRepairOperationsModel> estimateItems, CancellationToken cancellationToken) =>
            Post<InvoiceModel>("PreviewInvoiceFromEstimateItems", null, estimateItems, cancellationToken);

        /// <summary>
        /// Previews from a whole quote by id, with no body.
        /// </summary>
        public Task<APIResponse<InvoiceModel>> PreviewInvoiceFromQuote(int quoteId, CancellationToken cancellationToken) =>
            Get<InvoiceModel>("PreviewInvoiceFromQuote", new { quoteId }, cancellationToken);

        /// <summary>
        /// One unsaved invoice per estimate of the quote, with the discount taken off.
        /// </summary>
        public Task<APIResponse<IList<InvoiceModel>>> PreviewInvoicesFromEstimates(int quoteId, double? discount, List<int> estimateIds, CancellationToken cancellationToken) =>
            Post<IList<InvoiceModel>>("PreviewInvoicesFromEstimates", new { quoteId, discount }, estimateIds, cancellationToken);

        /// <summary>
        /// Posts the quote model whole.
        /// </summary>
        public Task<APIResponse<QuoteModel>> AddQuote(QuoteModel model, CancellationToken cancellationToken) =>
            Post<QuoteModel>("AddQuote", null, model, cancellationToken);

        /// <summary>
        /// Puts the quote model whole.
        /// </summary>
        public Task<APIResponse<QuoteModel>> UpdateQuote(QuoteModel model, CancellationToken cancellationToken) =>
            Put<QuoteModel>("UpdateQuote", null, model, cancellationToken);

        /// <summary>
        /// The quote as a PDF.
        /// </summary>
        public Task<APIResponse<byte[]>> GetQuoteReport(int quoteId, bool includePhotos, CancellationToken cancellationToken) =>
            Get<byte[]>("GetQuoteReport", new { quoteId, includePhotos }, cancellationToken);

        /// <summary>
        /// Addresses are sent as the body with the quote id as a value.
        /// </summary>
        public Task<APIResponse<object>> EmailQuote(int quoteId, IList<string> emailAddresses, CancellationToken cancellationToken) =>
            Post<object>("EmailQuote", new { quoteId }, emailAddresses, cancellationToken);

        #endregion

        #region Vehicles and panels

        /// <summary>
        /// The two GetVehicle overloads reach one operation with different value keys. An int
        /// argument selects this one and a string selects the one taking vin.
        /// </summary>
        public Task<APIResponse<VehicleModel>> GetVehicle(int vehicleId, CancellationToken cancellationToken) =>
            Get<VehicleModel>("GetVehicle", new { vehicleId }, cancellationToken);

        /// <summary>
        /// Sends vin to the same operation as the id overload. GetVehicleByScan below reaches a
        /// separate operation.
        /// </summary>
        public Task<APIResponse<VehicleModel>> GetVehicle(string vin, CancellationToken cancellationToken) =>
            Get<VehicleModel>("GetVehicle", new { vin }, cancellationToken);

        /// <summary>
        /// Decodes the scanned VIN into a vehicle.
        /// </summary>
        public Task<APIResponse<VehicleModel>> GetVehicleByScan(string vin, CancellationToken cancellationToken) =>
            Get<VehicleModel>("GetVehicleByScan", new { vin }, cancellationToken);

        /// <summary>
        /// Posts the vehicle model whole.
        /// </summary>
        public Task<APIResponse<VehicleModel>> AddVehicle(VehicleModel vehicle, CancellationToken cancellationToken) =>
            Post<VehicleModel>("AddVehicle", null, vehicle, cancellationToken);

        /// <summary>
        /// Puts the vehicle model whole.
        /// </summary>
        public Task<APIResponse<VehicleModel>> UpdateVehicle(VehicleModel vehicle, CancellationToken cancellationToken) =>
            Put<VehicleModel>("UpdateVehicle", null, vehicle, cancellationToken);

        /// <summary>
        /// Returns the whole APIResponse, while GetAllVehicleColorMapList below returns only the
        /// list.
        /// </summary>
        public Task<APIResponse<IList<ColorModel>>> GetVehicleColors(CancellationToken cancellationToken) =>
            Get<IList<ColorModel>>("GetVehicleColors", null, cancellationToken);

        /// <summary>
        /// Awaits the EnsureSuccess task, then reads the APIResponse's Result property. After the
        /// await, Result is that property, not Task.Result, so nothing blocks.
        /// ConfigureAwait(false) lets the rest run without returning to the captured context.
        /// </summary>
        public async Task<IList<ColorModel>> GetAllVehicleColorMapList(CancellationToken cancellationToken) =>
            (await EnsureSuccess(Get<IList<ColorModel>>("GetAllVehicleColorMapList", null, cancellationToken)).ConfigureAwait(false)).Result;

        /// <summary>
        /// Reads all makes with no values passed.
        /// </summary>
        public Task<APIResponse<IList<VehicleMakeModel>>> GetVehicleMakes(CancellationToken cancellationToken) =>
            Get<IList<VehicleMakeModel>>("GetVehicleMakes", null, cancellationToken);

        /// <summary>
        /// Models by make id here, and by make name in the next call.
        /// </summary>
        public Task<APIResponse<IList<VehicleModelModel>>> GetVehicleModelsByMake(int vehicleMakeId, CancellationToken cancellationToken) =>
            Get<IList<VehicleModelModel>>("GetVehicleModelsByMake", new { vehicleMakeId }, cancellationToken);

        /// <summary>
        /// Sends the make name under the key vehicleMake.
        /// </summary>
        public Task<APIResponse<IList<VehicleModelModel>>> GetVehicleModelsByMakeName(string vehicleMake, CancellationToken cancellationToken) =>
            Get<IList<VehicleModelModel>>("GetVehicleModelsByMakeName", new { vehicleMake }, cancellationToken);

        /// <summary>
        /// Panels are listed per vehicle type id, and GetVehicleTypes below gives those types.
        /// </summary>
        public Task<APIResponse<IList<VehiclePanelModel>>> GetVehiclePanels(int vehicleTypeId, CancellationToken cancellationToken) =>
            Get<IList<VehiclePanelModel>>("GetVehiclePanels", new { vehicleTypeId }, cancellationToken);

        /// <summary>
        /// Lists the parts of one panel by panelId.
        /// </summary>
        public Task<APIResponse<IList<PartModel>>> GetPanelParts(int panelId, CancellationToken cancellationToken) =>
            Get<IList<PartModel>>("GetPanelParts", new { panelId }, cancellationToken);

        /// <summary>
        /// Reads all vehicle types with no values passed.
        /// </summary>
        public Task<APIResponse<IList<VehicleTypeModel>>> GetVehicleTypes(CancellationToken cancellationToken) =>
            Get<IList<VehicleTypeModel>>("GetVehicleTypes", null, cancellationToken);

        #endregion

        #region Rate matrices

        /// <summary>
        /// Each rate matrix read here takes the matrix id, and only the prices also need a panel
        /// id.
        /// </summary>
        public Task<APIResponse<IList<RateMatrixAddOnModel>>> GetRateMatrixAddOns(int rateMatrixId, CancellationToken cancellationToken) =>
            Get<IList<RateMatrixAddOnModel>>("GetRateMatrixAddOns", new { rateMatrixId }, cancellationToken);

        /// <summary>
        /// Same shape as GetRateMatrixAddOns, for severities.
        /// </summary>
        public Task<APIResponse<IList<RateMatrixSeverityModel>>> GetRateMatrixSeverities(int rateMatrixId, CancellationToken cancellationToken) =>
            Get<IList<RateMatrixSeverityModel>>("GetRateMatrixSeverities", new { rateMatrixId }, cancellationToken);

        /// <summary>
        /// Same shape again, for sizes.
        /// </summary>
        public Task<APIResponse<IList<RateMatrixSizeModel>>> GetRateMatrixSizes(int rateMatrixId, CancellationToken cancellationToken) =>
            Get<IList<RateMatrixSizeModel>>("GetRateMatrixSizes", new { rateMatrixId }, cancellationToken);

        /// <summary>
        /// Sends both rateMatrixId and panelId, since prices are read per panel.
        /// </summary>
        public Task<APIResponse<IList<RateMatrixPriceModel>>> GetRateMatrixPrices(int rateMatrixId, int panelId, CancellationToken cancellationToken) =>
            Get<IList<RateMatrixPriceModel>>("GetRateMatrixPrices", new { rateMatrixId, panelId }, cancellationToken);

        /// <summary>
        /// Lists all matrices, with no id passed.
        /// </summary>
        public Task<APIResponse<IList<RateMatrixModel>>> GetRateMatrices(CancellationToken cancellationToken) =>
            Get<IList<RateMatrixModel>>("GetRateMatrices", null, cancellationToken);

        /// <summary>
        /// Reads one matrix by its id.
        /// </summary>
        public Task<APIResponse<RateMatrixModel>> GetRateMatrix(int rateMatrixId, CancellationToken cancellationToken) =>
            Get<RateMatrixModel>("GetRateMatrix", new { rateMatrixId }, cancellationToken);

        #endregion

        #region Repair operations

        /// <summary>
        /// Most repair operation calls name an operation by estimateId, then estimateItemId, then
        /// the operation's own id, all passed as values.
        /// </summary>
        public Task<APIResponse<RepairOperationAddModel>> GetRepairOperationAdd(int estimateId, int estimateItemId, int repairOperationAddId, CancellationToken cancellationToken) =>
            Get<RepairOperationAddModel>("GetRepairOperationAdd", new { estimateId, estimateItemId, repairOperationAddId }, cancellationToken);

        /// <summary>
        /// Creates an operation with only the estimate and item ids and a null body.
        /// </summary>
        public Task<APIResponse<RepairOperationAddModel>> AddRepairOperationAdd(int estimateId, int estimateItemId, CancellationToken cancellationToken) =>
            Post<RepairOperationAddModel>("AddRepairOperationAdd", new { estimateId, estimateItemId }, null, cancellationToken);

        /// <summary>
        /// Deletes by the same three ids that the read uses.
        /// </summary>
        public Task<APIResponse<bool>> DeleteRepairOperationAdd(int estimateId, int estimateItemId, int repairOperationAddId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteRepairOperationAdd", new { estimateId, estimateItemId, repairOperationAddId }, cancellationToken);

        /// <summary>
        /// The add-on model goes as the body, addressed under the estimate, item and operation ids.
        /// </summary>
        public Task<APIResponse<RepairOperationAddOnModel>> AddRepairOperationAddOn(int estimateId, int estimateItemId, int repairOperationAddId, RepairOperationAddOnModel model, CancellationToken cancellationToken) =>
            Post<RepairOperationAddOnModel>("AddRepairOperationAddOn", new { estimateId, estimateItemId, repairOperationAddId }, model, cancellationToken);

        /// <summary>
        /// Four ids: the add-on is named by addOnId under its operation.
        /// </summary>
        public Task<APIResponse<bool>> DeleteRepairOperationAddOn(int estimateId, int estimateItemId, int repairOperationAddId, int addOnId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteRepairOperationAddOn", new { estimateId, estimateItemId, repairOperationAddId, addOnId }, cancellationToken);

        /// <summary>
        /// The key here is repairOperationRentarelId, while the item calls use
        /// repairOperationRENTARELId. Each key follows its own parameter's spelling, so a rename
        /// changes what Get is handed.
        /// </summary>
        public Task<APIResponse<RepairOperationRENTARELModel>> GetRepairOperationRENTAREL(int estimateId, int estimateItemId, int repairOperationRentarelId, CancellationToken cancellationToken) =>
            Get<RepairOperationRENTARELModel>("GetRepairOperationRENTAREL", new { estimateId, estimateItemId, repairOperationRentarelId }, cancellationToken);

        /// <summary>
        /// id is the item's own id, under the three parent ids.
        /// </summary>
        public Task<APIResponse<RepairOperationRENTARELItemModel>> GetRepairOperationRENTARELItem(int estimateId, int estimateItemId, int repairOperationRENTARELId, int id, CancellationToken cancellationToken) =>
            Get<RepairOperationRENTARELItemModel>("GetRepairOperationRENTARELItem", new { estimateId, estimateItemId, repairOperationRENTARELId, id }, cancellationToken);

        /// <summary>
        /// Same parent ids as the call above, but no item id.
        /// </summary>
        public Task<APIResponse<RepairOperationRENTARELItemModel>> GetRepairOperationRENTARELItemCurrent(int estimateId, int estimateItemId, int repairOperationRENTARELId, CancellationToken cancellationToken) =>
            Get<RepairOperationRENTARELItemModel>("GetRepairOperationRENTARELItemCurrent", new { estimateId, estimateItemId, repairOperationRENTARELId }, cancellationToken);

        /// <summary>
        /// The item model goes as the body under the three parent ids.
        /// </summary>
        public Task<APIResponse<RepairOperationRENTARELItemModel>> AddRepairOperationRENTARELItem(int estimateId, int estimateItemId, int repairOperationRENTARELId, RepairOperationRENTARELItemModel model, CancellationToken cancellationToken) =>
            Post<RepairOperationRENTARELItemModel>("AddRepairOperationRENTARELItem", new { estimateId, estimateItemId, repairOperationRENTARELId }, model, cancellationToken);

        /// <summary>
        /// Same arguments as the add, sent with Put.
        /// </summary>
        public Task<APIResponse<RepairOperationRENTARELItemModel>> UpdateRepairOperationRENTARELItem(int estimateId, int estimateItemId, int repairOperationRENTARELId, RepairOperationRENTARELItemModel model, CancellationToken cancellationToken) =>
            Put<RepairOperationRENTARELItemModel>("UpdateRepairOperationRENTARELItem", new { estimateId, estimateItemId, repairOperationRENTARELId }, model, cancellationToken);

        /// <summary>
        /// riId names the operation under its estimate and item.
        /// </summary>
        public Task<APIResponse<RepairOperationRIModel>> GetRepairOperationRI(int estimateId, int estimateItemId, int riId, CancellationToken cancellationToken) =>
            Get<RepairOperationRIModel>("GetRepairOperationRI", new { estimateId, estimateItemId, riId }, cancellationToken);

        /// <summary>
        /// Creates an RI operation with a null body.
        /// </summary>
        public Task<APIResponse<RepairOperationRIModel>> AddRepairOperationRI(int estimateId, int estimateItemId, CancellationToken cancellationToken) =>
            Post<RepairOperationRIModel>("AddRepairOperationRI", new { estimateId, estimateItemId }, null, cancellationToken);

        /// <summary>
        /// A part model is sent as the body under riId.
        /// </summary>
        public Task<APIResponse<RepairOperationRIPartModel>> AddRepairOperationRIPart(int estimateId, int estimateItemId, int riId, RepairOperationRIPartModel model, CancellationToken cancellationToken) =>
            Post<RepairOperationRIPartModel>("AddRepairOperationRIPart", new { estimateId, estimateItemId, riId }, model, cancellationToken);

        /// <summary>
        /// Same arguments as the add, sent with Put.
        /// </summary>
        public Task<APIResponse<RepairOperationRIPartModel>> UpdateRepairOperationRIPart(int estimateId, int estimateItemId, int riId, RepairOperationRIPartModel model, CancellationToken cancellationToken) =>
            Put<RepairOperationRIPartModel>("UpdateRepairOperationRIPart", new { estimateId, estimateItemId, riId }, model, cancellationToken);

        /// <summary>
        /// Replaces the operation's parts with these.
        /// </summary>
        public Task<APIResponse<bool>> SaveRepairOperationRIParts(int estimateId, int estimateItemId, int riId, List<RepairOperationRIPartModel> parts, CancellationToken cancellationToken) =>
            Put<bool>("SaveRepairOperationRIParts", new { estimateId, estimateItemId, riId }, parts, cancellationToken);

        /// <summary>
        /// riItemId names the part to remove under its RI operation.
        /// </summary>
        public Task<APIResponse<bool>> DeleteRepairOperationRIPart(int estimateId, int estimateItemId, int riId, int riItemId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteRepairOperationRIPart", new { estimateId, estimateItemId, riId, riItemId }, cancellationToken);

        /// <summary>
        /// The REPL calls mirror the RI calls above, with replId for the operation and replItemId
        /// for a part.
        /// </summary>
        public Task<APIResponse<RepairOperationREPLModel>> GetRepairOperationREPL(int estimateId, int estimateItemId, int replId, CancellationToken cancellationToken) =>
            Get<RepairOperationREPLModel>("GetRepairOperationREPL", new { estimateId, estimateItemId, replId }, cancellationToken);

        /// <summary>
        /// Creates a REPL operation with a null body.
        /// </summary>
        public Task<APIResponse<RepairOperationREPLModel>> AddRepairOperationREPL(int estimateId, int estimateItemId, CancellationToken cancellationToken) =>
            Post<RepairOperationREPLModel>("AddRepairOperationREPL", new { estimateId, estimateItemId }, null, cancellationToken);

        /// <summary>
        /// The part model goes as the body under replId.
        /// </summary>
        public Task<APIResponse<RepairOperationREPLPartModel>> AddRepairOperationREPLPart(int estimateId, int estimateItemId, int replId, RepairOperationREPLPartModel model, CancellationToken cancellationToken) =>
            Post<RepairOperationREPLPartModel>("AddRepairOperationREPLPart", new { estimateId, estimateItemId, replId }, model, cancellationToken);

        /// <summary>
        /// Same arguments as the add, sent with Put.
        /// </summary>
        public Task<APIResponse<RepairOperationREPLPartModel>> UpdateRepairOperationREPLPart(int estimateId, int estimateItemId, int replId, RepairOperationREPLPartModel model, CancellationToken cancellationToken) =>
            Put<RepairOperationREPLPartModel>("UpdateRepairOperationREPLPart", new { estimateId, estimateItemId, replId }, model, cancellationToken);

        /// <summary>
        /// The whole parts list goes as the body, and only a bool comes back.
        /// </summary>
        public Task<APIResponse<bool>> SaveRepairOperationREPLParts(int estimateId, int estimateItemId, int replId, List<RepairOperationREPLPartModel> parts, CancellationToken cancellationToken) =>
            Put<bool>("SaveRepairOperationREPLParts", new { estimateId, estimateItemId, replId }, parts, cancellationToken);

        /// <summary>
        /// replItemId names the part to remove.
        /// </summary>
        public Task<APIResponse<bool>> DeleteRepairOperationREPLPart(int estimateId, int estimateItemId, int replId, int replItemId, CancellationToken cancellationToken) =>
            Delete<bool>("DeleteRepairOperationREPLPart", new { estimateId, estimateItemId, replId, replItemId }, cancellationToken);

        /// <summary>
        /// This read sends repairOperationSublId, while the SUBL item writes send sublId. Each key
        /// follows its own parameter name.
        /// </summary>
        public Task<APIResponse<RepairOperationSUBLModel>> GetRepairOperationSUBL(int estimateId, int estimateItemId, int repairOperationSublId, CancellationToken cancellationToken) =>
            Get<RepairOperationSUBLModel>("GetRepairOperationSUBL", new { estimateId, estimateItemId, repairOperationSublId }, cancellationToken);

        /// <summary>
        /// Creates a SUBL operation with a null body.
        /// </summary>
        public Task<APIResponse<RepairOperationSUBLModel>> AddRepairOperationSUBL(int estimateId, int estimateItemId, CancellationToken cancellationToken) =>
            Post<RepairOperationSUBLModel>("AddRepairOperationSUBL", new { estimateId, estimateItemId }, null, cancellationToken);

        /// <summary>
        /// Reads the current item with no item id passed.
        /// </summary>
        public Task<APIResponse<RepairOperationSUBLItemModel>> GetRepairOperationSUBLItemCurrent(int estimateId, int estimateItemId, int repairOperationSublId, CancellationToken cancellationToken) =>
            Get<RepairOperationSUBLItemModel>("GetRepairOperationSUBLItemCurrent", new { estimateId, estimateItemId, repairOperationSublId }, cancellationToken);

        /// <summary>
        /// The item model goes as the body under sublId.
        /// </summary>
        public Task<APIResponse<RepairOperationSUBLItemModel>> AddRepairOperationSUBLItem(int estimateId, int estimateItemId, int sublId, RepairOperationSUBLItemModel model, CancellationToken cancellationToken) =>
            Post<RepairOperationSUBLItemModel>("AddRepairOperationSUBLItem", new { estimateId, estimateItemId, sublId }, model, cancellationToken);

        /// <summary>
        /// Same arguments as the add, sent with Put.
        /// </summary>
        public Task<APIResponse<RepairOperationSUBLItemModel>> UpdateRepairOperationSUBLItem(int estimateId, int estimateItemId, int sublId, RepairOperationSUBLItemModel model, CancellationToken cancellationToken) =>
            Put<RepairOperationSUBLItemModel>("UpdateRepairOperationSUBLItem", new { estimateId, estimateItemId, sublId }, model, cancellationToken);

        /// <summary>
        /// The RENTAREL add call sits here, away from its reads above. It takes only the estimate
        /// and item ids and a null body, like the other operation adds.
        /// </summary>
        public Task<APIResponse<RepairOperationRENTARELModel>> AddRepairOperationRENTAREL(int estimateId, int estimateItemId, CancellationToken cancellationToken) =>
            Post<RepairOperationRENTARELModel>("AddRepairOperationRENTAREL", new { estimateId, estimateItemId }, null, cancellationToken);

        /// <summary>
        /// Takes no ids at all, the only call in the repair operation region that does not.
        /// </summary>
        public Task<APIResponse<IList<RENTARELCompareModel>>> GetRENTARELCompares(CancellationToken cancellationToken) =>
            Get<IList<RENTARELCompareModel>>("GetRENTARELCompares", null, cancellationToken);

        #endregion
    }
}
