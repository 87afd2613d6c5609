/*
 * Reads estimate data (summary, weight limit, photos, notes, contacts) and writes notes, contact
 * edits and vehicles through the API client, mapping API models to view models. Each method gets a
 * new client from BuildApiClientAsync and disposes it with a using block. It maps the payload only
 * when the response is non-null, reports Success and HasResult. Otherwise it returns null or an
 * empty collection, depending on the method. Contact lookups go through one shared mutex and a
 * one-second in-memory cache per estimate, which the contact-listing methods reuse. Photo and note
 * downloads log timing in a finally block, so timing is logged even when the call throws.
 */
using Akavache;
using AutoMapper;
using ValroNix.API.Client;
using ValroNix.MobileCore.Maps.ModelToViewModel.Estimates;
using ValroNix.MobileCore.Maps.ModelToViewModel.Photos;
using ValroNix.MobileCore.Maps.ModelToViewModel.Vehicles;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.MobileCore.ViewModels.Photos;
using ValroNix.MobileCore.ViewModels.Vehicles;
using ValroNix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Humanizer;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace ValroNix.MobileCore
{
	public partial class ValroNixRepository
	{
		/// <summary>
		/// When reload is true, the LocalMachine cache entry for this estimate is invalidated
		/// before the API call; for estimateId 42 the key is "Estimate_42". The fetch itself always
		/// goes to the API. The static Mapper converts the summary to an Estimate on a thread-pool
		/// thread. The method returns null when the response is null, unsuccessful or empty.
		/// </summary>
		public async Task<Estimate> GetEstimateInformationAsync ( bool reload, int estimateId, CancellationToken cancellationToken )
		{
			if ( reload )
				await BlobCache.LocalMachine.Invalidate ( "Estimate_{0}".FormatWith ( estimateId ) );

			var estimateInformation = default ( APIResponse<EstimateSummaryModel> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				estimateInformation = await api.GetEstimate ( estimateId: estimateId, cancellationToken: cancellationToken ).ConfigureAwait ( false );
			}

			return estimateInformation?.Success == true && estimateInformation.HasResult () ?
				await Task.Run ( () => Mapper.Map<Estimate> ( estimateInformation.Result ), cancellationToken ).ConfigureAwait ( false ) :
				default ( Estimate );
		}

		/// <summary>
		/// Same steps and result rules as GetEstimateInformationAsync: optional invalidation of
		/// "Estimate_{id}", an API fetch, then AutoMapper mapping or null.
		/// </summary>
		public async Task<Estimate> GetEstimateInformationInMemoryAsync ( bool reload, int estimateId, CancellationToken cancellationToken )
		{
			if ( reload )
				await BlobCache.LocalMachine.Invalidate ( "Estimate_{0}".FormatWith ( estimateId ) );

			var estimateInformation = default ( APIResponse<EstimateSummaryModel> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				estimateInformation = await api.GetEstimate ( estimateId: estimateId, cancellationToken: cancellationToken ).ConfigureAwait ( false );
			}

			return estimateInformation?.Success == true && estimateInformation.HasResult () ?
				await Task.Run ( () => Mapper.Map<Estimate> ( estimateInformation.Result ), cancellationToken ).ConfigureAwait ( false ) :
				default ( Estimate );
		}

		/// <summary>
		/// Maps with a new EstimateSummaryModelToEstimate instance instead of the static Mapper.
		/// The check and the mapping run inside the using block, so the client is disposed only
		/// after mapping finishes. Unlike the sibling methods, Success is read directly rather than
		/// through a null-conditional.
		/// </summary>
		public async Task<Estimate> GetEstimateInformationGlobalAsync ( bool reload, int estimateId, CancellationToken cancellationToken )
		{
			if ( reload )
				await BlobCache.LocalMachine.Invalidate ( "Estimate_{0}".FormatWith ( estimateId ) );

			var mapper = new EstimateSummaryModelToEstimate ();
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				var response = await api.GetEstimate ( estimateId: estimateId, cancellationToken: cancellationToken ).ConfigureAwait ( false );
				return response.Success == true && response.HasResult () ? await Task.Run ( () => mapper.Map ( response.Result ), cancellationToken ).ConfigureAwait ( false ) : default ( Estimate );
			}
		}

		/// <summary>
		/// Uses the dedicated EstimateSummaryModelToEstimate mapper like the Global variant, but
		/// keeps the response outside the using block. The null-conditional check therefore turns a
		/// null response into a null Estimate.
		/// </summary>
		public async Task<Estimate> GetEstimateInformationMappersAsync ( bool reload, int estimateId, CancellationToken cancellationToken )
		{
			if ( reload )
				await BlobCache.LocalMachine.Invalidate ( "Estimate_{0}".FormatWith ( estimateId ) );

			var mapper = new EstimateSummaryModelToEstimate ();
			var estimateInformation = default ( APIResponse<EstimateSummaryModel> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				estimateInformation = await api.GetEstimate ( estimateId: estimateId, cancellationToken: cancellationToken ).ConfigureAwait ( false );
			}

			return estimateInformation?.Success == true && estimateInformation.HasResult () ?
				await Task.Run ( () => mapper.Map ( estimateInformation.Result ), cancellationToken ).ConfigureAwait ( false ) :
				default ( Estimate );
		}

		/// <summary>
		/// Returns the server's estimate weight limit. The result is null both when the call fails
		/// and when the server sends no value. Task.Run only hands back a value already in memory.
		/// </summary>
		public async Task<double?> GetEstimateWeightLimitAsync ( CancellationToken cancellationToken )
		{
			var response = default ( APIResponse<double?> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				response = await api.GetEstimateWeightLimit ( cancellationToken ).ConfigureAwait ( false );
			}

			return response?.Success == true && response.HasResult () ? await Task.Run ( () => response.Result, cancellationToken ).ConfigureAwait ( false ) : default ( double? );
		}

		/// <summary>
		/// The diagnostic watch starts before the client is built, so the logged time covers client
		/// creation, download and mapping. A failed or empty response yields null, not an empty
		/// list, so callers must null-check.
		/// </summary>
		public async Task<IList<PhotoInformation>> GetPhotoInformationAsync ( int estimateId, CancellationToken cancellationToken )
		{
			var downloadDiagnostic = Diagnostics.Functions.PerformanceDiagnosticWatch ();
			try
			{
				var response = default ( APIResponse<IList<PhotoModel>> );
				using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
				{
					response = await api.GetEstimatePhotos ( estimateId: estimateId, cancellationToken: cancellationToken ).ConfigureAwait ( false );
				}

				// ToList runs inside Task.Run, so every PhotoModel is mapped on the worker thread
				// before the list is returned.
				return response?.Success == true && response.HasResult () ? await Task.Run ( () => response.Result.Select ( e => Mapper.Map<PhotoInformation> ( e ) ).ToList (), cancellationToken ).ConfigureAwait ( false ) : default ( List<PhotoInformation> );
			}
			finally
			{
				// This runs on success, on a null result and on an exception. The two counts in
				// the message are fixed at 1 rather than taken from the response.
				await Diagnostics.Functions.PerformanceDiagnosticLogIntermittentAsync ( "{0}__Estimated download time for {1} estimate(s) for {2} photo(s).".FormatWith ( DateTime.Now, 1, 1 ), downloadDiagnostic, 30 ).ConfigureAwait ( false );
			}
		}

		/// <summary>
		/// Returns an empty list, never null, when the fetch fails. Timing is logged the same way
		/// as for photos.
		/// </summary>
		public async Task<IEnumerable<Note>> GetNotesInformationAsync ( int estimateId, CancellationToken cancellationToken )
		{
			var downloadDiagnostic = Diagnostics.Functions.PerformanceDiagnosticWatch ();
			try
			{
				var response = default ( APIResponse<IList<NoteModel>> );
				using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
				{
					response = await api.GetEstimateNotes ( estimateId: estimateId, cancellationToken: cancellationToken ).ConfigureAwait ( false );
				}

				// Select is lazy and has no ToList. Task.Run only builds the query, and each note
				// is mapped when the caller enumerates it, again on every enumeration.
				return response?.Success == true && response.HasResult () ? await Task.Run ( () => response.Result.Select ( Mapper.Map<Note> ), cancellationToken ).ConfigureAwait ( false ) : new List<Note> ();
			}
			finally
			{
				await Diagnostics.Functions.PerformanceDiagnosticLogIntermittentAsync ( "{0}__Estimated download time for {1} estimate(s) for {2} note(s).".FormatWith ( DateTime.Now, 1, 1 ), downloadDiagnostic, 30 ).ConfigureAwait ( false );
			}
		}

		/// <summary>
		/// Same fetch as GetNotesInformationAsync without diagnostics. The notes are mapped eagerly
		/// into a List, and an empty list is returned on failure.
		/// </summary>
		public async Task<IList<Note>> GetNotesInformationListAsync ( int estimateId, CancellationToken cancellationToken )
		{
			var response = default ( APIResponse<IList<NoteModel>> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				response = await api.GetEstimateNotes ( estimateId: estimateId, cancellationToken: cancellationToken ).ConfigureAwait ( false );
			}

			return response?.Success == true && response.HasResult () ? await Task.Run ( () => response.Result.Select ( e => Mapper.Map<Note> ( e ) ).ToList (), cancellationToken ).ConfigureAwait ( false ) : new List<Note> ();
		}

		/// <summary>
		/// The method is declared to return IEnumerable, but the value is always a materialized
		/// List: either the mapped notes or a new empty list.
		/// </summary>
		public async Task<IEnumerable<Note>> GetNotesInformationMapperAsync ( int estimateId, CancellationToken cancellationToken )
		{
			var response = default ( APIResponse<IList<NoteModel>> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				response = await api.GetEstimateNotes ( estimateId: estimateId, cancellationToken: cancellationToken ).ConfigureAwait ( false );
			}

			return response?.Success == true && response.HasResult () ? await Task.Run ( () => response.Result.Select ( e => Mapper.Map<Note> ( e ) ).ToList (), cancellationToken ).ConfigureAwait ( false ) : new List<Note> ();
		}

		/// <summary>
		/// The result is a list mapped on the worker thread, or a new empty list when the response
		/// is null, unsuccessful or empty.
		/// </summary>
		public async Task<IList<Note>> GetNotesInformationMapperListAsync ( int estimateId, CancellationToken cancellationToken )
		{
			var response = default ( APIResponse<IList<NoteModel>> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				response = await api.GetEstimateNotes ( estimateId: estimateId, cancellationToken: cancellationToken ).ConfigureAwait ( false );
			}

			return response?.Success == true && response.HasResult () ? (IList<Note>)await Task.Run ( () => response.Result.Select ( e => Mapper.Map<Note> ( e ) ).ToList (), cancellationToken ).ConfigureAwait ( false ) : new List<Note> ();
		}

		/// <summary>
		/// The body uses the editor's cleaned note text and author. It is stamped with the current
		/// UTC time converted by ToEstimatingDateTimeOffset and tagged as coming from the mobile
		/// app. The method returns the created note mapped from the server's reply, or null.
		/// </summary>
		public async Task<Note> AddNoteInformationAsync ( NoteEditor editor, CancellationToken cancellationToken )
		{
			var updated = default ( APIResponse<NoteModel> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				var addBody = new AddEstimateNoteBody
				{
					EstimateId = editor.EstimateId,
					Note = editor.CleanNote,
					Name = editor.Author,
					ModifiedDate = DateTimeOffset.UtcNow.ToEstimatingDateTimeOffset (),
					NoteSource = AddEstimateNoteBody.DispatcherNoteLocation.MobileApp
				};

				updated = await api.AddEstimateNote ( addBody, cancellationToken ).ConfigureAwait ( false );
			}

			return updated?.Success == true && updated.HasResult () ? await Task.Run ( () => Mapper.Map<Note> ( updated.Result ), cancellationToken ).ConfigureAwait ( false ) : default ( Note );
		}

		/// <summary>
		/// The notes are fetched after the update so the returned list reflects the server state
		/// after the edit. The update's own response is not inspected, so the list comes only from
		/// the follow-up fetch, and is empty if that fetch fails. Both calls share one client.
		/// </summary>
		public async Task<IList<Note>> UpdateNoteInformationAsync ( NoteEditor editor, CancellationToken cancellationToken )
		{
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				var updateBody = new UpdateEstimateNoteBody
				{
					Note = editor.CleanNote,
					Name = editor.Author,
					ModifiedDate = DateTimeOffset.UtcNow.ToEstimatingDateTimeOffset (),
					NoteSource = UpdateEstimateNoteBody.DispatcherNoteLocation.MobileApp
				};

				// The arguments are the estimate id, the body and the note id, in that order. The
				// result is assigned but not read afterwards.
				var update = await api.UpdateEstimateNote ( editor.EstimateId, updateBody, editor.Id, cancellationToken ).ConfigureAwait ( false );
				var response = await api.GetEstimateNotes ( estimateId: editor.EstimateId, cancellationToken: cancellationToken ).ConfigureAwait ( false );
				return response?.Success == true && response.HasResult () ? await Task.Run ( () => response.Result.Select ( e => Mapper.Map<Note> ( e ) ).ToList (), cancellationToken ).ConfigureAwait ( false ) : new List<Note> ();
			}
		}

		/// <summary>
		/// Sends the same update body as UpdateNoteInformationAsync. It returns only the edited
		/// note as mapped from the update response, or null, with no follow-up fetch.
		/// </summary>
		public async Task<Note> UpdateNoteAsync ( NoteEditor editor, CancellationToken cancellationToken )
		{
			var updated = default ( APIResponse<NoteModel> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				var updateBody = new UpdateEstimateNoteBody
				{
					Note = editor.CleanNote,
					Name = editor.Author,
					ModifiedDate = DateTimeOffset.UtcNow.ToEstimatingDateTimeOffset (),
					NoteSource = UpdateEstimateNoteBody.DispatcherNoteLocation.MobileApp
				};

				updated = await api.UpdateEstimateNote ( editor.EstimateId, updateBody, editor.Id, cancellationToken ).ConfigureAwait ( false );
			}

			return updated?.Success == true && updated.HasResult () ? await Task.Run ( () => Mapper.Map<Note> ( updated.Result ), cancellationToken ).ConfigureAwait ( false ) : default ( Note );
		}

		/// <summary>
		/// The shared mutex serializes every contact lookup, so concurrent callers for one estimate
		/// wait for the first one. Only the first caller hits the API, and the rest are served from
		/// the cache. The finally releases the mutex on every path, including the early cache-hit
		/// return and exceptions. The cancellation token is not passed to WaitAsync.
		/// </summary>
		public async Task<IEnumerable<EstimateContactModel>> GetContactInformationAsync ( int estimateId, CancellationToken cancellationToken )
		{
			await mutex.WaitAsync ().ConfigureAwait ( false );
			try
			{
				// For estimateId 7 the key is "EstimateContacts_EstimateId_7"; each estimate gets
				// its own cache entry.
				var key = "EstimateContacts_EstimateId_{0}".FormatWith ( estimateId );
				try
				{
					// Akavache throws KeyNotFoundException when the key is missing or expired. The
					// catch below is what makes a cache miss fall through to the API.
					return await BlobCache.InMemory.GetObject<IList<EstimateContactModel>> ( key );
				}
				catch ( KeyNotFoundException ) { }

				var contactInformation = default ( APIResponse<IList<EstimateContactModel>> );
				using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
				{
					contactInformation = await api.GetEstimateContacts ( estimateId: estimateId, cancellationToken: cancellationToken ).ConfigureAwait ( false );
				}

				// Failures return an empty sequence and are not cached, so the next call tries the
				// API again.
				if ( contactInformation == null || !contactInformation.Success || !contactInformation.HasResult () )
					return Enumerable.Empty<EstimateContactModel> ();

				// A successful result stays cached for one second, long enough for back-to-back
				// lookups within one screen load to share one API call.
				await BlobCache.InMemory.InsertObject ( key, contactInformation.Result, TimeSpan.FromSeconds ( 1 ) );

				return contactInformation.Result;
			}
			finally
			{
				mutex.Release ();
			}
		}

		public async Task<IEnumerable<EstimateContact>> GetEstimateContactsAsync ( int estimateId, CancellationToken cancellationToken )
		{
			var contactInformation = await GetContactInformationAsync ( estimateId, cancellationToken ).ConfigureAwait ( false );

			// The Select inside Task.Run is not materialized, so contacts are mapped lazily when
			// the caller enumerates the result.
			return await Task.Run ( () => contactInformation.Select ( c => Mapper.Map<EstimateContact> ( c ) ), cancellationToken ).ConfigureAwait ( false );
		}

		/// <summary>
		/// Builds one pick list: the estimate's own contacts first, then contacts from GetContacts
		/// whose Id matches no estimate contact's ContactId. For example, estimate contacts with
		/// ContactId 1 and 2, and GetContacts returning Ids 2 and 3, give the two estimate contacts
		/// followed by contact 3. If GetContacts fails, only the estimate contacts are returned.
		/// </summary>
		public async Task<IList<SelectableContact>> GetSelectableContactsInformationAsync ( int estimateId, CancellationToken cancellationToken )
		{
			var estimateContactInformation = await GetContactInformationAsync ( estimateId, cancellationToken ).ConfigureAwait ( false );
			var nonEstimateContacts = default ( APIResponse<IList<ContactModel>> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				// This second lookup usually comes from the one-second cache filled by the call
				// above, so it normally costs no extra API request.
				var estimateContacts = await GetContactInformationAsync ( estimateId, cancellationToken ).ConfigureAwait ( false );

				var contactInformation = await api.GetContacts ( estimateId, cancellationToken ).ConfigureAwait ( false );
				if ( contactInformation != null && contactInformation.Success && contactInformation.HasResult () )
				{
					// A new response is built from the raw HTTP response, and its Result is then
					// replaced with the filtered list, which drops contacts already on the
					// estimate.
					nonEstimateContacts = new APIResponse<IList<ContactModel>> ( contactInformation.Response );

					nonEstimateContacts.Result = contactInformation.Result.Where ( c => !estimateContacts.Any ( ec => ec.ContactId == c.Id ) ).ToList ();
				}
			}

			// The exclusion is applied again against the first lookup, so a contact already on the
			// estimate cannot appear twice even if the two lookups differ.
			return nonEstimateContacts?.Success == true && nonEstimateContacts.HasResult () ?
				estimateContactInformation.Select ( c => Mapper.Map<SelectableContact> ( c ) ).Concat ( nonEstimateContacts.Result.Where ( c => !estimateContactInformation.Any ( ec => ec.ContactId == c.Id ) ).Select ( c => Mapper.Map<SelectableContact> ( c ) ) ).ToList () :
				estimateContactInformation.Select ( c => Mapper.Map<SelectableContact> ( c ) ).ToList ();
		}

		/// <summary>
		/// Returns every contact GetContacts reports, without removing those already on the
		/// estimate, mapped on the calling thread. An empty list is returned on failure.
		/// </summary>
		public async Task<IList<SelectableContact>> GetNonEstimateSelectableContactsInformationAsync ( int estimateId, CancellationToken cancellationToken )
		{
			var contactInformation = default ( APIResponse<IList<ContactModel>> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				contactInformation = await api.GetContacts ( estimateId, cancellationToken ).ConfigureAwait ( false );
			}

			return contactInformation?.Success == true && contactInformation.HasResult () ? contactInformation.Result.Select ( c => Mapper.Map<SelectableContact> ( c ) ).ToList () : new List<SelectableContact> ();
		}

		/// <summary>
		/// The estimate id and contact id both come from the passed model, and the contact id is
		/// sent as a string.
		/// </summary>
		public async Task<EstimateContact> GetContactAsync ( EstimateContactModel editor, CancellationToken cancellationToken )
		{
			var contactInformation = default ( APIResponse<EstimateContactModel> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				contactInformation = await api.GetEstimateContact ( editor.EstimateId, editor.Id.ToString (), cancellationToken: cancellationToken ).ConfigureAwait ( false );
			}

			return contactInformation?.Success == true && contactInformation.HasResult () ? await Task.Run ( () => Mapper.Map<EstimateContact> ( contactInformation.Result ), cancellationToken ).ConfigureAwait ( false ) : default ( EstimateContact );
		}

		/// <summary>
		/// Takes the estimate id from the parameter instead of from the model, so a model whose
		/// EstimateId is unset or different can still be looked up.
		/// </summary>
		public async Task<EstimateContact> GetContactAsync ( EstimateContactModel contact, int estimateId, CancellationToken cancellationToken )
		{
			var contactInformation = default ( APIResponse<EstimateContactModel> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				contactInformation = await api.GetEstimateContact ( estimateId, contact.Id.ToString (), cancellationToken: cancellationToken ).ConfigureAwait ( false );
			}

			return contactInformation?.Success == true && contactInformation.HasResult () ? await Task.Run ( () => Mapper.Map<EstimateContact> ( contactInformation.Result ), cancellationToken ).ConfigureAwait ( false ) : default ( EstimateContact );
		}

		/// <summary>
		/// Sends the whole model as the update body, keyed by its EstimateId and its Id as a
		/// string. The reply is mapped synchronously, or null is returned.
		/// </summary>
		public async Task<EstimateContact> UpdateInformationAsync ( EstimateContactModel editor, CancellationToken cancellationToken )
		{
			var contactInformation = default ( APIResponse<EstimateContactModel> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				contactInformation = await api.UpdateEstimateContact ( editor.EstimateId, editor, editor.Id.ToString (), cancellationToken ).ConfigureAwait ( false );
			}

			return contactInformation?.Success == true && contactInformation.HasResult () ? Mapper.Map<EstimateContact> ( contactInformation.Result ) : default ( EstimateContact );
		}

		/// <summary>
		/// The editor is mapped to a VehicleModel for the request body. The created vehicle from
		/// the reply is mapped back to VehicleInformation, or null is returned when the add fails.
		/// </summary>
		public async Task<VehicleInformation> AddVehicleAsync ( VehicleEditor editor, CancellationToken cancellationToken )
		{
			var addResult = default ( APIResponse<VehicleModel> );
			using ( var api = await BuildApiClientAsync ().ConfigureAwait ( false ) )
			{
				addResult = await api.AddVehicle ( editor.EstimateId, Mapper.Map<VehicleModel> ( editor ), cancellationToken ).ConfigureAwait ( false );
			}

			return addResult?.Success == true && addResult.HasResult () ? Mapper.Map<VehicleInformation> ( addResult.Result ) : default ( VehicleInformation );
		}
	}
}
