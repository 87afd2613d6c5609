/*
 * Wraps calls to the ValroNix API client for estimates, photos and notes in async repository
 * methods that return view-model types or simple values. Each method builds its own client with
 * BuildApiClientAsync(false), makes one API call, and disposes the client when its using block
 * ends. Most methods turn a missing, unsuccessful or result-less response into null, false or an
 * empty sequence instead of throwing. Results are mapped to view models inside Task.Run, using a
 * dedicated mapper class, the static AutoMapper Mapper, or inline object initialisers. Every await
 * resumes according to Bb.ContinueOnCapturedContext.
 */
using System;
using System.Threading;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValroNix.API.Client;
using ValroNix.MobileCore.Enums;
using ValroNix.MobileCore.Exceptions;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Photos;
using ValroNix.MobileCore.Values;
using MapperClasses = ValroNix.MobileCore.Maps.ModelToViewModel;
using ValroNix.Models;
using PhotoTypes = ValroNix.MobileCore.Enums.PhotoType;
using AutoMapper;
using EightBot.BigBang;
using ValroNix.MobileCore.ViewModels.Settings;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        /// <summary>
        /// Reports the outcome of unlinking the estimate's project site as a single flag. A missing
        /// response, a failed call and a call that succeeds with Result false all come back as
        /// false.
        /// </summary>
        public async Task<bool> UnassignProjectSiteToEstimateAsync(int estimateId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(Bb.ContinueOnCapturedContext))
            {
                var responseRemove = await apiClient.UnassignProjectSiteFromEstimate(estimateId, cancellationToken)
                    .ConfigureAwait(Bb.ContinueOnCapturedContext);
                return responseRemove != null && responseRemove.Success && responseRemove.Result;
            }
        }

        /// <summary>
        /// Sends the new commission and payment types for one estimate. The returned summary is
        /// converted by EstimateSummaryModelToEstimate on a worker thread. On any failed or empty
        /// response the method returns null.
        /// </summary>
        public async Task<Estimate> UpdateEstimateCommissionTypeAsync(
            int estimateId,
            CommissionType commissionType,
            PaymentType paymentType,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(Bb.ContinueOnCapturedContext))
            {
                var response = await apiClient.UpdateEstimate(estimateId, commissionType, paymentType, cancellationToken)
                    .ConfigureAwait(Bb.ContinueOnCapturedContext);
                if (response == null || !response.Success || !response.HasResult())
                {
                    return null;
                }

                var mapper = new MapperClasses.Estimates.EstimateSummaryModelToEstimate();

                return await Task.Run(() => mapper.Map(response.Result), cancellationToken)
                    .ConfigureAwait(Bb.ContinueOnCapturedContext);
            }
        }

        /// <summary>
        /// The ids are copied into a list with ToList before being sent, so a lazy sequence is
        /// enumerated exactly once. A null sequence makes ToList throw before any call is made. On
        /// failure the method returns null, not an empty sequence, so callers must check for null.
        /// </summary>
        public async Task<IEnumerable<int>> UpdateEstimatesCommissionTypeAsync(
        IEnumerable<int> estimateIds,
        CommissionType commissionType,
        PaymentType paymentType,
        CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(Bb.ContinueOnCapturedContext))
            {
                var response = await apiClient.UpdateEstimates(estimateIds.ToList(), commissionType, paymentType, cancellationToken)
                    .ConfigureAwait(Bb.ContinueOnCapturedContext);
                if (response == null || !response.Success || !response.HasResult())
                {
                    return null;
                }
                return response.Result;
            }
        }

        /// <summary>
        /// Passes the price through as given, including null. It returns the API's Result on
        /// success and null otherwise, so a null return does not by itself show which of these
        /// cases happened.
        /// </summary>
        public async Task<double?> UpdateEstimateFullVehiclePriceAsync(
            int estimateId,
            double? fullVehiclePrice,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(Bb.ContinueOnCapturedContext))
            {
                var response = await apiClient.UpdateEstimateFullVehiclePrice(estimateId, fullVehiclePrice, cancellationToken)
.ConfigureAwait(Bb.ContinueOnCapturedContext);
                if (response == null || !response.Success || !response.HasResult())
                {
                    return null;
                }
                return await Task.Run(() => response.Result, cancellationToken)
                    .ConfigureAwait(Bb.ContinueOnCapturedContext);
            }
        }

        public async Task<IEnumerable<PhotoInformation>> LoadEstimatePhotosAsync(int estimateId, PhotoTypes photoType, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(Bb.ContinueOnCapturedContext))
            {
                APIResponse<IList<ValroNix.Models.PhotoModel>> response = null;
                // Each of the four handled photo types maps to its own endpoint. Any other
                // PhotoType value leaves response null, which falls through to the empty result
                // below.
                switch (photoType)
                {
                    case PhotoTypes.Standard:
                        response = await apiClient.GetPhotosStandard(estimateId, cancellationToken).ConfigureAwait(Bb.ContinueOnCapturedContext);
                        break;
                    case PhotoTypes.RelatedDamage:
                        response = await apiClient.GetPhotosRelatedDamage(estimateId, cancellationToken).ConfigureAwait(Bb.ContinueOnCapturedContext);
                        break;
                    case PhotoTypes.UnrelatedDamage:
                        response = await apiClient.GetPhotosUnrelatedDamage(estimateId, cancellationToken).ConfigureAwait(Bb.ContinueOnCapturedContext);
                        break;
                    case PhotoTypes.Panel:
                        response = await apiClient.GetPhotosPanels(estimateId, cancellationToken).ConfigureAwait(Bb.ContinueOnCapturedContext);
                        break;
                }

                // Failure here yields an empty sequence rather than null, so callers can enumerate
                // the result directly.
                if (response == null || !response.Success || !response.HasResult())
                {
                    return Enumerable.Empty<PhotoInformation>();
                }

                // Only the photo's ids, name, addresses, type, notes and date are copied. The larger URIs
                // and the bytes stay empty for photos loaded this way. The projection is
                // materialised inside Task.Run, so the mapping runs before the result is returned.
                var photos =  await Task.Run(() => response.Result.Select(p => new PhotoInformation
                {
                    PhotoId = p.Id, EstimateId = p.EstimateId, Name = p.Name, Url = p.Url, VehiclePanelId = p.VehiclePanelId, RelatedDamage = p.RelatedDamage,
                    ThumbnailUri = p.ThumbnailUri,
                    PhotoType = p.PhotoType,
                    Notes = p.Notes,
                    DateTaken = p.DateTaken,
                    EstimatePhotoId = p.EstimatePhotoId
                }).ToList(), cancellationToken).ConfigureAwait (Bb.ContinueOnCapturedContext);
return photos;

            }

        }

        /// <summary>
        /// containerId and entityId are passed on unchanged and in this order. The quote, invoice
        /// and estimate loaders below call the same endpoint with fixed combinations of these two
        /// arguments.
        /// </summary>
        public async Task<IEnumerable<Note>> LoadNotesAsync(int containerId, NoteType noteType, int entityId, CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(Bb.ContinueOnCapturedContext))
            {
                var response = await apiClient.GetNotes(containerId, noteType, entityId, cancellationToken).ConfigureAwait(Bb.ContinueOnCapturedContext);
                if (response == null || !response.Success || !response.HasResult())
                {
                    return Enumerable.Empty<Note>();
                }
                // ToList runs the AutoMapper conversion inside Task.Run. Without it the lazy
                // mapping would run wherever the result is first enumerated.
                var output = await Task.Run(() => Mapper.Map<IEnumerable<NoteModel>, IEnumerable<Note>>(response.Result).ToList()).ConfigureAwait(Bb.ContinueOnCapturedContext);
                return output;

            }

        }

        public async Task<Note> SaveNoteAsync(int estimateId, Note viewModel, CancellationToken cancellationToken)
        {
            // The note type is read before mapping and written back onto the model afterwards. The
            // sent model therefore carries the view model's NoteType whatever the mapping profile
            // does with that field.
            var type = viewModel.NoteType;
            var model = Mapper.Map<NoteModel>(viewModel);
            model.Type = type;
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(Bb.ContinueOnCapturedContext))
            {
                var response = await apiClient.AddNote(estimateId, model, cancellationToken).ConfigureAwait(Bb.ContinueOnCapturedContext);
                if (response == null || !response.Success || !response.HasResult())
                {
                    return null;
                }
                // The saved note from the response is mapped back, so the returned Note reflects
                // what the API returned, not the object that was passed in.
                return Mapper.Map<Note>(response.Result);

            }

        }

        #region quote notes

        public async Task<IEnumerable<Note>> LoadQuoteNotesAsync(int quoteId, NoteType noteType, CancellationToken cancellationToken)

        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait (Bb.ContinueOnCapturedContext))
{

// Quote notes are requested with a container id of 0 and the quote id as the entity id.
var response = await apiClient.GetNotes(0, noteType, quoteId, cancellationToken).ConfigureAwait (Bb.ContinueOnCapturedContext);
// This check reads response.Success directly. Unlike LoadNotesAsync, it does not first test
// response for null.
if (!response.Success || !response.HasResult() )
{
return Enumerable.Empty<Note>();
}

// Notes are built by hand instead of through AutoMapper. Unlike LoadEstimatePhotosAsync, the
// attached photo brings its bytes, thumbnail bytes, every URI size, names, number, ids and sort
// order. A note without NotePhoto gets a null Photo. A null Devicex or Devicey becomes 0; for
// example, Devicex null with Devicey 12 gives 0 and 12.
var noteModels = await Task.Run (() => response.Result.Select(n => new Note
{
NoteType = n.Type,
AddedByPin = n.AddedBy,
Created = n.Created,
Text = n.Text,
Photo = n.NotePhoto != null ? new PhotoInformation {
PhotoBytes = n.NotePhoto.Bytes,
DateTaken = n.NotePhoto.DateTaken,
Notes = n.NotePhoto.Notes,
PhotoType = n.NotePhoto.PhotoType,
ThumbnailUri = n.NotePhoto.ThumbnailUri,
LargeUri = n.NotePhoto.LargeUri,
MediumUri = n.NotePhoto.MediumUri,
SmallUri = n.NotePhoto.SmallUri,
PhotoName = n.NotePhoto.PhotoName,
PhotoOriginalName = n.NotePhoto.PhotoOriginalName,
PhotoNumber = n.NotePhoto.PhotoNumber,
EstimatePhotoId = n.NotePhoto.EstimatePhotoId,
LineItemPhotoId = n.NotePhoto.LineItemPhotoId,
SortOrder = n.NotePhoto.SortOrder,
ThumbnailBytes = n.NotePhoto.ThumbnailBytes,
Devicex = n.NotePhoto.Devicex ?? 0,
Devicey = n.NotePhoto.Devicey ?? 0
}: null
}).ToList(), cancellationToken).ConfigureAwait (Bb.ContinueOnCapturedContext);
return noteModels;

}

}

public async Task<IEnumerable<Note>> LoadInvoiceNotesAsync(int invoiceId, NoteType noteType, CancellationToken cancellationToken)

{
using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait (Bb.ContinueOnCapturedContext))
{

// Invoice notes follow the quote pattern: container id 0 and the invoice id as the entity id.
var response = await apiClient.GetNotes(0, noteType, invoiceId, cancellationToken).ConfigureAwait (Bb.ContinueOnCapturedContext);
if (!response.Success || !response.HasResult() )
{
return Enumerable.Empty<Note>();
}
// The projection matches the one in LoadQuoteNotesAsync field for field. A change to either one
// has to be repeated in the other to keep quote and invoice notes alike.
var noteModels = await Task.Run (() => response.Result.Select(n => new Note
{
NoteType = n.Type,
AddedByPin = n.AddedBy,
Created = n.Created,
Text = n.Text,
Photo = n.NotePhoto != null ? new PhotoInformation {
PhotoBytes = n.NotePhoto.Bytes,
DateTaken = n.NotePhoto.DateTaken,
Notes = n.NotePhoto.Notes,
PhotoType = n.NotePhoto.PhotoType,
ThumbnailUri = n.NotePhoto.ThumbnailUri,
LargeUri = n.NotePhoto.LargeUri,
MediumUri = n.NotePhoto.MediumUri,
SmallUri = n.NotePhoto.SmallUri,
PhotoName = n.NotePhoto.PhotoName,
PhotoOriginalName = n.NotePhoto.PhotoOriginalName,
PhotoNumber = n.NotePhoto.PhotoNumber,
EstimatePhotoId = n.NotePhoto.EstimatePhotoId,
LineItemPhotoId = n.NotePhoto.LineItemPhotoId,
SortOrder = n.NotePhoto.SortOrder,
ThumbnailBytes = n.NotePhoto.ThumbnailBytes,
Devicex = n.NotePhoto.Devicex ?? 0,
Devicey = n.NotePhoto.Devicey ?? 0
}: null
}).ToList(), cancellationToken).ConfigureAwait (Bb.ContinueOnCapturedContext);
return noteModels;

}
}
        #endregion

        public async Task<IEnumerable<Note>> LoadEstimateNotesAsync(int estimateId, NoteType noteType, CancellationToken cancellationToken)
        {

            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(Bb.ContinueOnCapturedContext))
            {
                // For estimate notes the estimate id is sent both as the container id and as the
                // entity id.
                var response = await apiClient.GetNotes(estimateId, noteType, estimateId, cancellationToken).ConfigureAwait(Bb.ContinueOnCapturedContext);
                if (!response.Success || !response.HasResult())
                {
return Enumerable.Empty<Note>();
                }
                // The same hand-written projection as the quote and invoice loaders, materialised
                // with ToList inside Task.Run before the list is returned.
                var noteModels = await Task.Run(() => response.Result.Select(n => new Note
                {
                    NoteType = n.Type,
                    AddedByPin = n.AddedBy,
                    Created = n.Created,
                    Text = n.Text,
                    Photo = n.NotePhoto != null ? new PhotoInformation {
                        PhotoBytes = n.NotePhoto.Bytes,
                        DateTaken = n.NotePhoto.DateTaken,
                        Notes = n.NotePhoto.Notes,
                        PhotoType = n.NotePhoto.PhotoType,
                        ThumbnailUri = n.NotePhoto.ThumbnailUri,
                        LargeUri = n.NotePhoto.LargeUri,
                        MediumUri = n.NotePhoto.MediumUri,
                        SmallUri = n.NotePhoto.SmallUri,
                        PhotoName = n.NotePhoto.PhotoName,
                        PhotoOriginalName = n.NotePhoto.PhotoOriginalName,
                        PhotoNumber = n.NotePhoto.PhotoNumber,
                        EstimatePhotoId = n.NotePhoto.EstimatePhotoId,
                        LineItemPhotoId = n.NotePhoto.LineItemPhotoId,
                        SortOrder = n.NotePhoto.SortOrder,
                        ThumbnailBytes = n.NotePhoto.ThumbnailBytes,
                        Devicex = n.NotePhoto.Devicex ?? 0,
                        Devicey = n.NotePhoto.Devicey ?? 0
                    }: null
                }).ToList(), cancellationToken).ConfigureAwait(Bb.ContinueOnCapturedContext);

                return noteModels;
            }
        }

        public async Task<Note> SaveEstimateNoteAsync(
            int estimateId, Note note,
            CancellationToken cancellationToken)
        {
            // The id is checked before any client is built. For example, 0 or -3 raises a
            // RepositoryException of type InvalidIdentifier, and no request is sent.
            if (estimateId <= 0)
            {
                throw new RepositoryException(Strings.Exception_ValidEstimateIdMustBeProvided, RepositoryExceptionType.InvalidIdentifier);
            }

            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(Bb.ContinueOnCapturedContext))
            {                
                var model = await Task.Run(() => Mapper.Map<NoteModel>(note), cancellationToken)
                    .ConfigureAwait(Bb.ContinueOnCapturedContext);
                // The type is always set to EstimateNote, replacing whatever NoteType the incoming
                // note carried. SaveNoteAsync instead keeps the caller's type.
                model.Type = NoteType.EstimateNote;
                var updated = await apiClient.AddNote(estimateId, model, cancellationToken).ConfigureAwait(Bb.ContinueOnCapturedContext);
                
                // Success here needs both the Success flag and a non-null Result. The saved note
                // is then mapped back on a worker thread; otherwise null is returned.
                if(updated.Success && updated.Result != null)
                    return await Task.Run(() => Mapper.Map<Note>(updated.Result), cancellationToken)
                        .ConfigureAwait(Bb.ContinueOnCapturedContext);
                return null;
            }
        }
    }
}
