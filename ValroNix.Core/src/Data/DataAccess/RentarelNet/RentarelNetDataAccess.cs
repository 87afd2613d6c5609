/*
 * Keeps a local SQLite copy of drug summaries, sections, labels, classes and legal text in step
 * with a remote service, and answers lookups against that copy. Table creation and the optional V2
 * rebuild run first, under the shared lock. Incremental syncs then apply server changes in one
 * transaction and write the new version row. Section HTML is fetched later in parallel batches for
 * rows flagged NeedsData. Every read or write of Connection is bracketed by LockerSlim, and the
 * lock-free private helpers rely on their caller already holding it; the remaining public methods
 * refresh credentials and forward to the remote client.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.DeviceInfo;
using Acr.UserDialogs;
using ValroNix.Core.Data.DataAccess.Common;
using ValroNix.Core.Data.Models.RentarelNet.Db;
using ValroNix.Api.ServiceContract.Portable;
using ValroNix.Api.ServiceContract.Portable.Admin.RequestResponse;
using ValroNix.Api.ServiceContract.Portable.Clients.ServiceMethods;
using ValroNix.Api.ServiceContract.Portable.Common.RequestResponse;
using ValroNix.Api.ServiceContract.Portable.Mobile.Info;
using ValroNix.Api.ServiceContract.Portable.Mobile.RequestResponse;
using ValroNix.Core.Data.Models.Common;
using ValroNix.Core.Data.Models.Common.Interfaces;
using ValroNix.Core.Utilities;
using System.Net;
using Xamarin.Forms;

namespace ValroNix.Core.Data.DataAccess.RentarelNet
{
    /// <summary>
    /// Connection and LockerSlim come from BaseDataAccess; every method here that touches the
    /// database wraps that work in a LockerSlim WaitAsync/Release pair, releasing in a finally
    /// block so an exception cannot leave the lock held.
    /// </summary>
    public class RentarelNetDataAccess : BaseDataAccess
    {
        /// <summary>
        /// Remote client for the sync and pass-through calls. Nothing in this class assigns it, so
        /// the owner must set it before any of those methods run.
        /// </summary>
        public MobileMethods MobileMethods { get; set; }
        /// <summary>
        /// Remote client used only by SynchronizeLegalTableAsync to fetch legal text changes; it
        /// must be set before that method is called.
        /// </summary>
        public AdminMethods AdminMethods { get; set; }

        public async Task InitializeDatabaseAsync()
        {
            // The whole open, create and upgrade sequence runs under one lock hold.
            // CreateTablesAsync and DoV2UpgradeAsync do not take the lock themselves and depend on
            // this.
            await LockerSlim.WaitAsync();
            try
            {
                // Opens (or reuses, per the helper) the connection to the local database file that
                // every other method here uses.
                Connection = SQLiteConnectionHelper.GetConnection("ValroNixData.db3", true);

                //check for new tables.
                await CreateTablesAsync();
                
                // If the version table is empty, a fresh object carrying only the running app
                // version stands in for the stored row. It is not saved here.
                var ver = await Connection.Table<DbDatabaseVersion>().FirstOrDefaultAsync() ?? new DbDatabaseVersion { AppVersion = CrossDevice.App.Version };
                var v2 = App.IsV2Upgrade(ver);

                // The upgrade only runs for a database that already holds a synced VersionId. A
                // brand-new install with no version row skips it, because its tables were just
                // created empty.
                if (ver.VersionId > 0 && v2)
                {
                    //wipe out some stuff to force a re-sync
                    await DoV2UpgradeAsync();
                }
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        /// <summary>
        /// Drops and recreates the ten content tables but leaves DbDatabaseVersion untouched. It
        /// takes no lock; when reached from InitializeDatabaseAsync, the lock is already held
        /// there.
        /// </summary>
        public async Task DoV2UpgradeAsync()
        {
            //drop tables before they are recreated...
            await Connection.DropTableAsync<DbDrugSummary>();
            // Drop order does not matter for SQLite here, since no foreign keys are declared in
            // the creation calls shown.
            await Connection.DropTableAsync<DbDrugSummarySection>();
            await Connection.DropTableAsync<DbDrugLabel>();
            await Connection.DropTableAsync<DbLinkDrugSummaryClass>();
            await Connection.DropTableAsync<DbLinkDrugSummaryDrugLabel>();
            await Connection.DropTableAsync<DbDrugClass>();
            await Connection.DropTableAsync<DbFullLabelSection>();
            await Connection.DropTableAsync<DbLookupDrugSummarySection>();
            await Connection.DropTableAsync<DbLegalTextLookUp>();
            await Connection.DropTableAsync<DbDrugSummaryGeneric>();

            // Recreation mirrors CreateTablesAsync for the same ten tables, so the schema after
            // the upgrade matches a fresh install.
            await Connection.CreateTableIfNotExistsAsync<DbDrugSummary>();
            await Connection.CreateTableIfNotExistsAsync<DbDrugSummarySection>();
            await Connection.CreateTableIfNotExistsAsync<DbDrugLabel>();
            await Connection.CreateTableIfNotExistsAsync<DbLinkDrugSummaryClass>();
            await Connection.CreateTableIfNotExistsAsync<DbLinkDrugSummaryDrugLabel>();
            await Connection.CreateTableIfNotExistsAsync<DbDrugClass>();
            await Connection.CreateTableIfNotExistsAsync<DbFullLabelSection>();
            await Connection.CreateTableIfNotExistsAsync<DbLookupDrugSummarySection>();
            await Connection.CreateTableIfNotExistsAsync<DbLegalTextLookUp>();
            await Connection.CreateTableIfNotExistsAsync<DbDrugSummaryGeneric>();
        }


        /// <summary>
        /// Creates the version table and the ten content tables if they are missing. It takes no
        /// lock, so callers must hold LockerSlim.
        /// </summary>
        async Task CreateTablesAsync()
        {
            // The version table is created first so a version lookup right after initialization
            // always finds a table, even if empty.
            await Connection.CreateTableIfNotExistsAsync<DbDatabaseVersion>();
            //RENTAREL.Net Data
            await Connection.CreateTableIfNotExistsAsync<DbDrugSummary>();
            await Connection.CreateTableIfNotExistsAsync<DbDrugSummarySection>();
            await Connection.CreateTableIfNotExistsAsync<DbDrugLabel>();
            await Connection.CreateTableIfNotExistsAsync<DbLinkDrugSummaryClass>();
            await Connection.CreateTableIfNotExistsAsync<DbLinkDrugSummaryDrugLabel>();
            await Connection.CreateTableIfNotExistsAsync<DbDrugClass>();
            await Connection.CreateTableIfNotExistsAsync<DbFullLabelSection>();
            await Connection.CreateTableIfNotExistsAsync<DbLookupDrugSummarySection>();
            await Connection.CreateTableIfNotExistsAsync<DbLegalTextLookUp>();
            await Connection.CreateTableIfNotExistsAsync<DbDrugSummaryGeneric>();
        }

        /// <summary>
        /// THIS WILL DROP ALL TABLES!!
        /// </summary>
        async Task DropTablesAsync()
        {
            // Unlike CreateTablesAsync, this method takes the lock itself, so calling it while
            // already holding LockerSlim would wait on the caller's own hold.
            await LockerSlim.WaitAsync();
            try
            {
                // The version table is dropped as well, so the next GetDatabaseVersionAsync
                // recreates it and returns a default object.
                await Connection.DropTableAsync<DbDatabaseVersion>();
                //RENTAREL.Net Data
                await Connection.DropTableAsync<DbDrugSummary>();
                await Connection.DropTableAsync<DbDrugSummarySection>();
                await Connection.DropTableAsync<DbDrugLabel>();
                await Connection.DropTableAsync<DbLinkDrugSummaryClass>();
                await Connection.DropTableAsync<DbLinkDrugSummaryDrugLabel>();
                await Connection.DropTableAsync<DbDrugClass>();
                await Connection.DropTableAsync<DbFullLabelSection>();
                await Connection.DropTableAsync<DbLookupDrugSummarySection>();
                await Connection.DropTableAsync<DbLegalTextLookUp>();
                await Connection.DropTableAsync<DbDrugSummaryGeneric>();
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        /// <summary>
        /// Returns false only when offline. A service error throws WebServiceException. Otherwise
        /// it returns true, whether or not any legal rows changed.
        /// </summary>
        public async Task<bool> SynchronizeLegalTableAsync(bool forceUpdate = false)
        {
            if (!NetworkHelper.IsConnected)
            {
                return false;
            }

            // Legal text uses the admin credentials rather than the regular ones refreshed by
            // SynchronizeDatabaseAsync.
            await App.RefreshAdminCredentials();

            // With forceUpdate the legal table is dropped and recreated empty, so every row the
            // server returns is inserted fresh.
            if (forceUpdate)
            {
                await LockerSlim.WaitAsync();
                try
                {
                    await Connection.DropTableAsync<DbLegalTextLookUp>();
                                        
                    await Connection.CreateTableAsync<DbLegalTextLookUp>();
                }
                finally
                {
                    LockerSlim.Release();
                }
            }
            else
            {
                await LockerSlim.WaitAsync();
                try
                {
                    // sqlite-net CreateTableAsync creates the table when missing and otherwise
                    // leaves existing rows in place, so the non-forced path keeps current legal
                    // text.
                    await Connection.CreateTableAsync<DbLegalTextLookUp>();
                }
                finally
                {
                    LockerSlim.Release();
                }
            }


            // The request version is the main database's VersionId, or 0 when forced.
            // GetDatabaseVersionAsync takes LockerSlim itself, which is why it is called here with
            // no lock held.
            var dbVersion = forceUpdate ? 0 : (await GetDatabaseVersionAsync()).VersionId;
            var dbLegalChanges = await AdminMethods.GetLegalTextAsync(dbVersion);
            // Any non-zero error code aborts the sync with the service's code, message and HTTP
            // status. No local rows have been changed by this point, except the table drop on the
            // forced path.
            if (dbLegalChanges.Error.Code != 0)
                throw new WebServiceException($"Error synchronizing database. Code: {dbLegalChanges.Error.Code}, Message: {dbLegalChanges.Error.Message}", dbLegalChanges.Error, dbLegalChanges.HttpStatusCode);

            // An empty change list skips the transaction entirely and still counts as a successful
            // sync.
            if (dbLegalChanges.InfoList.Count > 0)
            {
                await LockerSlim.WaitAsync();
                try
                {
                    // Deletes and upserts run in one transaction, so a failure part-way rolls back
                    // every legal text change from this response.
                    await Connection.RunInTransactionAsync(tran =>
                    {
                        // Rows flagged Deleted are removed by primary key. TextId is used as the
                        // key here, the same value stored as LegalTextLookUpId on upsert.
                        var removeIds = dbLegalChanges.InfoList.Where(x => x.Deleted)
                                                           .Select(x => x.TextId);

                        foreach (int id in removeIds)
                        {
                            tran.Delete<DbLegalTextLookUp>(id);
                        }

                        // The server's Name arrives HTML-encoded and is decoded into Text; for
                        // example "&amp;" is stored as "&".
                        var upsert = dbLegalChanges.InfoList.Where(x => !x.Deleted)
                                                            .Select(x => new DbLegalTextLookUp
                                                            {
                                                                LegalTextLookUpId = x.TextId,
                                                                Code = x.Code,
                                                                Text = WebUtility.HtmlDecode(x.Name),
                                                                Active = x.Active
                                                            });

                        if (upsert.Any())
                        {
                            foreach (var item in upsert)
                            {
                                // InsertOrReplace either adds the row or overwrites the one with
                                // the same key, so repeated syncs of the same TextId never
                                // duplicate rows.
                                tran.InsertOrReplace(item);

                            }
                        }

                    });
                }
                finally
                {
                    LockerSlim.Release();
                }
            }

            return true;
        }



        /// <summary>
        /// Returns false when offline or when the token was cancelled by the end. It returns true
        /// only when the response carried a Tables payload and cancellation was not requested. A
        /// service error throws.
        /// </summary>
        public async Task<bool> SynchronizeDatabaseAsync(bool forceUpdate = false, CancellationToken ct = default(CancellationToken), IProgressDialog dlg = null)
        {
            if (!NetworkHelper.IsConnected)
            {
                return false;
            }

            // Uses the regular credentials, unlike the legal and section-content syncs, which
            // refresh the admin ones first.
            await App.RefreshCredentials();

            // GetDatabaseVersionAsync locks internally, so it is awaited before any lock is taken
            // here. With forceUpdate the server is asked with version 0 instead of the stored
            // VersionId.
            var dbVersion = forceUpdate ? 0 : (await GetDatabaseVersionAsync()).VersionId;
            bool isSynchronized = false;


            // The token is passed to the remote call, so cancelling can abort the download before
            // any local change.
            var dbChanges = await MobileMethods.GetDatabaseAsync(dbVersion, ct, false);
            if (dbChanges.Error.Code != 0)
                throw new WebServiceException($"Error synchronizing database. Code: {dbChanges.Error.Code}, Message: {dbChanges.Error.Message}", dbChanges.Error, dbChanges.HttpStatusCode);

            // A null Tables payload means nothing is applied and the stored version is not
            // advanced; the method then returns false.
            if (dbChanges.Tables != null)
            {
                // DoSynchronizeLocalTables takes and releases the lock on its own, so the ANALYZE
                // step below needs a separate lock hold.
                await DoSynchronizeLocalTables(dbChanges, ct);
                await LockerSlim.WaitAsync(ct);
                try
                {
                    //update stats db-wide for faster searching
                    await Connection.ExecuteAsync("ANALYZE MAIN");
                }
                finally
                {
                    LockerSlim.Release();
                }

                isSynchronized = true;
            }

            // Cancellation is checked only after all work finishes. Changes already committed stay
            // in place, but the caller is told the sync did not complete.
            if (ct.IsCancellationRequested)
            {
                isSynchronized = false;
            }

            return isSynchronized;
        }

        /// <summary>
        /// Applies one server response to all content tables inside a single transaction and then
        /// records the new VersionId. Either every change and the version row commit together, or
        /// none do.
        /// </summary>
        async Task DoSynchronizeLocalTables(GetDatabaseResponse dbChanges, CancellationToken ct = default(CancellationToken))
        {
            // The lock wait honours the token, so a cancelled sync stops here without touching the
            // database.
            await LockerSlim.WaitAsync(ct);
            try
            {
                //updates
                await Connection.RunInTransactionAsync(tran =>
                {
                    // Each table block is skipped when its list is null or empty. Within a block,
                    // deletes run before upserts, so an id that is both removed and re-sent ends
                    // up present.
                    if (dbChanges.Tables.tblDrugSummary != null && dbChanges.Tables.tblDrugSummary.Count > 0)
                    {
                        var removeIds = dbChanges.Tables.tblDrugSummary.Where(x => x.Deleted)
                                                                        .Select(x => x.DrugSummaryId);

                        // removeIds is a lazy query; Any and the foreach each re-run the Where
                        // over the in-memory list, which is harmless because the list does not
                        // change inside the transaction.
                        if (removeIds.Any())
                        {
                            foreach (var id in removeIds)
                            {
                                tran.Delete<DbDrugSummary>(id);
                            }
                        }

                        // Text fields come from the service HTML-encoded and are decoded before
                        // storage. MonographName is taken from the server's Name field.
                        var upsert = dbChanges.Tables.tblDrugSummary.Where(x => !x.Deleted)
                                                                    .Select(x => new DbDrugSummary
                                                                    {
                                                                        DrugSummaryId = x.DrugSummaryId,
                                                                        DrugSummaryVersionId = x.DrugSummaryVersionId,
                                                                        GenericName = WebUtility.HtmlDecode(x.GenericName),
                                                                        MonographName = WebUtility.HtmlDecode(x.Name),
                                                                        OtherBrandName = WebUtility.HtmlDecode(x.OtherBrandName)
                                                                    });

                        if (upsert.Any())
                        {
                            foreach (var item in upsert)
                            {
                                // InsertOrReplace keys on the table's primary key, so an unchanged
                                // record re-sent by the server simply overwrites itself.
                                tran.InsertOrReplace(item);

                            }
                        }
                    }

                    if (dbChanges.Tables.tblDrugSummarySection != null && dbChanges.Tables.tblDrugSummarySection.Count > 0)
                    {
                        var removeIds = dbChanges.Tables.tblDrugSummarySection.Where(x => x.Deleted)
                                                                              .Select(x => x.DrugSummarySectionId);


                        if (removeIds.Any())
                        {
                            foreach (var id in removeIds)
                            {
                                tran.Delete<DbDrugSummarySection>(id);
                            }
                        }

                        // Each section sent by the server is written with NeedsData = true. Its
                        // HTML is therefore fetched again by SynchronizeSectionsNeedingDataAsync,
                        // which is the step that clears the flag.
                        var upsert = dbChanges.Tables.tblDrugSummarySection.Where(x => !x.Deleted)
                                                                           .Select(x => new DbDrugSummarySection
                                                                           {
                                                                               DrugSummarySectionId = x.DrugSummarySectionId,
                                                                               DrugSummaryId = x.DrugSummaryId,
                                                                               LookupDrugSummarySectionId = x.LookupDrugSummarySectionId,
                                                                               Url = x.Url,
                                                                               NeedsData = true
                                                                           });

                        if (upsert.Any())
                        {
                            foreach (var item in upsert)
                            {
                                tran.InsertOrReplace(item);

                            }
                        }
                    }

                    if (dbChanges.Tables.tblDrugSummaryGeneric != null && dbChanges.Tables.tblDrugSummaryGeneric.Count > 0)
                    {
                        var removeIds = dbChanges.Tables.tblDrugSummaryGeneric.Where(x => x.Deleted)
                                                                              .Select(x => x.DrugSummaryGenericId);


                        if (removeIds.Any())
                        {
                            foreach (var id in removeIds)
                            {
                                tran.Delete<DbDrugSummaryGeneric>(id);
                            }
                        }

                        // Generic names and brand names are stored as received, without HTML
                        // decoding.
                        var upsert = dbChanges.Tables.tblDrugSummaryGeneric.Where(x => !x.Deleted)
                                                                           .Select(x => new DbDrugSummaryGeneric
                                                                           {
                                                                               DrugSummaryGenericId = x.DrugSummaryGenericId,
                                                                               DrugSummaryId = x.DrugSummaryId,
                                                                               GenericName = x.GenericName,
                                                                               BrandNames = x.BrandNames
                                                                           });

                        if (upsert.Any())
                        {
                            foreach (var item in upsert)
                            {
                                tran.InsertOrReplace(item);

                            }
                        }
                    }

                    if (dbChanges.Tables.tblDrugLabel != null && dbChanges.Tables.tblDrugLabel.Count > 0)
                    {
                        var removeIds = dbChanges.Tables.tblDrugLabel.Where(x => x.Deleted)
                                                                     .Select(x => x.DrugLabelId);


                        if (removeIds.Any())
                        {
                            foreach (var id in removeIds)
                            {
                                tran.Delete<DbDrugLabel>(id);
                            }
                        }


                        // Hidden is kept so GetRelatedDrugLabelsAsync can leave such labels out
                        // when disOnly is true.
                        var upsert = dbChanges.Tables.tblDrugLabel.Where(x => !x.Deleted)
                                                                  .Select(x => new DbDrugLabel
                                                                  {
                                                                      DrugLabelId = x.DrugLabelId,
                                                                      DrugLabelVersionId = x.DrugLabelVersionId,
                                                                      BrandName = WebUtility.HtmlDecode(x.BrandName),
                                                                      GenericName = WebUtility.HtmlDecode(x.GenericName),
                                                                      Manufacturer = WebUtility.HtmlDecode(x.Manufacturer),
                                                                      Hidden = x.Hidden
                                                                  });

                        if (upsert.Any())
                        {
                            foreach (var item in upsert)
                            {
                                tran.InsertOrReplace(item);

                            }
                        }
                    }

                    if (dbChanges.Tables.tblLinkDrugSummaryDrugLabel != null && dbChanges.Tables.tblLinkDrugSummaryDrugLabel.Count > 0)
                    {
                        var removeIds = dbChanges.Tables.tblLinkDrugSummaryDrugLabel.Where(x => x.Deleted)
                                                                                    .Select(x => x.LinkDrugSummaryDrugLabelId);


                        if (removeIds.Any())
                        {
                            foreach (var id in removeIds)
                            {
                                tran.Delete<DbLinkDrugSummaryDrugLabel>(id);
                            }
                        }

                        // Link rows join summaries to labels. GetDrugLabelSearchResults uses them
                        // to leave out labels already reachable through a summary.
                        var upsert = dbChanges.Tables.tblLinkDrugSummaryDrugLabel.Where(x => !x.Deleted)
                                                                                 .Select(x => new DbLinkDrugSummaryDrugLabel
                                                                                 {
                                                                                     LinkDrugSummaryDrugLabelId = x.LinkDrugSummaryDrugLabelId,
                                                                                     DrugSummaryId = x.DrugSummaryId,
                                                                                     DrugLabelId = x.DrugLabelId
                                                                                 });

                        if (upsert.Any())
                        {
                            foreach (var item in upsert)
                            {
                                tran.InsertOrReplace(item);

                            }
                        }

                    }

                    if (dbChanges.Tables.tblLinkDrugSummaryClass != null && dbChanges.Tables.tblLinkDrugSummaryClass.Count > 0)
                    {
                        var removeIds = dbChanges.Tables.tblLinkDrugSummaryClass.Where(x => x.Deleted)
                                                                                .Select(x => x.LinkDrugSummaryClassId);


                        if (removeIds.Any())
                        {
                            foreach (var id in removeIds)
                            {
                                tran.Delete<DbLinkDrugSummaryClass>(id);
                            }
                        }

                        // Link rows join summaries to classes. A class with no link row never
                        // appears in GetDrugClassSearchResults, which joins through this table.
                        var upsert = dbChanges.Tables.tblLinkDrugSummaryClass.Where(x => !x.Deleted)
                                                                             .Select(x => new DbLinkDrugSummaryClass
                                                                             {
                                                                                 LinkDrugSummaryClassId = x.LinkDrugSummaryClassId,
                                                                                 DrugSummaryId = x.DrugSummaryId,
                                                                                 DrugClassId = x.DrugClassId
                                                                             });

                        if (upsert.Any())
                        {
                            foreach (var item in upsert)
                            {
                                tran.InsertOrReplace(item);

                            }
                        }
                    }

                    if (dbChanges.Tables.tblDrugClass != null && dbChanges.Tables.tblDrugClass.Count > 0)
                    {
                        var removeIds = dbChanges.Tables.tblDrugClass.Where(x => x.Deleted)
                                                                     .Select(x => x.DrugClassId);


                        if (removeIds.Any())
                        {
                            foreach (var id in removeIds)
                            {
                                tran.Delete<DbDrugClass>(id);
                            }
                        }



                        var upsert = dbChanges.Tables.tblDrugClass.Where(x => !x.Deleted)
                                                                  .Select(x => new DbDrugClass
                                                                  {
                                                                      DrugClassId = x.DrugClassId,
                                                                      ClassName = x.ClassName,
                                                                  });

                        if (upsert.Any())
                        {
                            foreach (var item in upsert)
                            {
                                tran.InsertOrReplace(item);

                            }
                        }
                    }

                    if (dbChanges.Tables.tblLookupDrugSummarySection != null && dbChanges.Tables.tblLookupDrugSummarySection.Count > 0)
                    {
                        var removeIds = dbChanges.Tables.tblLookupDrugSummarySection.Where(x => x.Deleted)
                                                                                    .Select(x => x.LookupDrugSummarySectionId);


                        if (removeIds.Any())
                        {
                            foreach (var id in removeIds)
                            {
                                tran.Delete<DbLookupDrugSummarySection>(id);
                            }
                        }



                        // Active and Hidden are kept for GetLookupDrugSummarSections, which
                        // returns only rows with Active=1 and Hidden=0.
                        var upsert = dbChanges.Tables.tblLookupDrugSummarySection.Where(x => !x.Deleted)
                                                                                 .Select(x => new DbLookupDrugSummarySection
                                                                                 {
                                                                                     LookupDrugSummarySectionId = x.LookupDrugSummarySectionId,
                                                                                     Code = x.Code,
                                                                                     Description = x.Description,
                                                                                     SortOrder = x.SortOrder,
                                                                                     Hidden = x.Hidden,
                                                                                     Active = x.Active
                                                                                 });

                        if (upsert.Any())
                        {
                            foreach (var item in upsert)
                            {
                                tran.InsertOrReplace(item);

                            }
                        }
                    }

                    if (dbChanges.Tables.tblFullLabelSection != null && dbChanges.Tables.tblFullLabelSection.Count > 0)
                    {
                        var removeIds = dbChanges.Tables.tblFullLabelSection.Where(x => x.Deleted)
                                                                            .Select(x => x.FullLabelSectionId);


                        if (removeIds.Any())
                        {
                            foreach (var id in removeIds)
                            {
                                tran.Delete<DbFullLabelSection>(id);
                            }
                        }


                        // Full label sections are stored as received, with SortOrder used by
                        // GetFullLabelSectionsAsync to order them.
                        var upsert = dbChanges.Tables.tblFullLabelSection.Where(x => !x.Deleted)
                                                                         .Select(x => new DbFullLabelSection
                                                                         {
                                                                             FullLabelSectionId = x.FullLabelSectionId,
                                                                             DrugLabelId = x.DrugLabelId,
                                                                             Code = x.Code,
                                                                             Name = x.Name,
                                                                             SortOrder = x.SortOrder,
                                                                             Url = x.Url
                                                                         });

                        if (upsert.Any())
                        {
                            foreach (var item in upsert)
                            {
                                tran.InsertOrReplace(item);

                            }
                        }

                    }
                    
                    // The version row always uses Id 1, so InsertOrReplace keeps exactly one row.
                    // That is the row read by FirstOrDefaultAsync in GetDatabaseVersionAsync and
                    // InitializeDatabaseAsync.
                    var dbTableVersion = new DbDatabaseVersion
                    {
                        Id = 1,
                        VersionId = dbChanges.Tables.tblVersion.VersionId,
                        LocalLastUpdatedUtc = DateTime.UtcNow,
                        AppVersion = CrossDevice.App.Version
                    };

                    // Written inside the same transaction as the content changes, so the stored
                    // version never moves ahead of data that failed to commit.
                    tran.InsertOrReplace(dbTableVersion);
                });
            }
            finally
            {
                LockerSlim.Release();
            }


        }

        /// <summary>
        /// Fetches HTML for every section flagged NeedsData, in parallel batches of 500 ids. It
        /// returns false only when offline, and true on cancellation, on nothing to do and on
        /// completion. Errors from a batch are logged, not thrown.
        /// </summary>
        public async Task<bool> SynchronizeSectionsNeedingDataAsync(CancellationToken token = default(CancellationToken), IProgressDialog dlg = null)
        {
            if (!NetworkHelper.IsConnected)
            {
                return false;
            }

            //first refresh credentials
            await App.RefreshAdminCredentials();

            if (token.IsCancellationRequested)
            {
                return true;
            }

            // Takes the lock internally, so no lock is held here. The list covers every section in
            // the database still waiting for content.
            var sectionIds = await GetDrugSummarySectionIdsNeedingDataAsync();

            if (token.IsCancellationRequested)
            {
                return true;
            }


            //nothing to process
            if (!sectionIds.Any())
            {
                return true;
            }

            string toastMessage = "Synchronizing section data started";
            string toastCompleteMessage = "Synchronization complete";
            var userDialogs = UserDialogs.Instance;
            // The start toast is shown only when there is at least one section to fetch: dark grey
            // background, white text, five seconds.
            userDialogs.Toast(new ToastConfig(toastMessage) { BackgroundColor = System.Drawing.Color.FromArgb(44, 44, 44), MessageTextColor = System.Drawing.Color.White }.SetDuration(TimeSpan.FromSeconds(5)));

            var defaultBatchSize = 500;
            var totalProcessed = 0;
            // Batches are counted for the progress percentage. For example, 1,234 ids give
            // ceil(1234 / 500) = 3 batches.
            var totalBatches = (int)Math.Ceiling((decimal)sectionIds.Count / defaultBatchSize);

            // Up to four batches run at once. With fewer than four processors it uses half,
            // rounded up: 1 gives 1, 2 gives 1 and 3 gives 2.
            var dop = 4;
            if (Environment.ProcessorCount < 4)
            {
                dop = (int)Math.Ceiling(Environment.ProcessorCount / 2m);
            }

            //partition the section ids to ensure we have threading available...
            var partitoner = Partitioner.Create(0, sectionIds.Count, defaultBatchSize);                    
            
            //setup parallel processing using the requested dop
            await Task.Run(
                () =>
                {
                    Parallel.ForEach(
                        partitoner, 
                        new ParallelOptions { MaxDegreeOfParallelism = dop }, 
                        (range) =>
                        {
                            try
                            {
                                // Item2 is exclusive, so the batch length is Item2 - Item1. For
                                // the range (1000,1234) that is 234 ids.
                                var itemsToProcess = range.Item2 - range.Item1;
                                var section = sectionIds.Skip(range.Item1).Take(itemsToProcess).ToList();

                                // Each batch blocks on .Result because the Parallel.ForEach body
                                // is synchronous. Any failure inside therefore surfaces as an
                                // AggregateException, which the first catch unwraps.
                                var isDone = ProcessSectionsForContentAsync(section, token).Result;

                                // totalProcessed is shared by all batches, so it is advanced
                                // atomically.
                                Interlocked.Increment(ref totalProcessed);

                                // With 3 batches, the percentages shown are 1*100/3 = 33, then 66,
                                // then 100, using integer division.
                                var percent = (totalProcessed * 100) / totalBatches;                                        

                                // The dialog is UI state, so its title is updated on the main
                                // thread. The call only queues the update and does not wait for
                                // it.
                                Device.BeginInvokeOnMainThread(() =>
                                {

                                    if (dlg != null)
                                    {
                                        dlg.Title = $"Updating sections\r\n{percent}% complete...";
                                    }
                                });
                            }
                            catch (AggregateException aex) 
                            {
                                // Each inner exception is logged separately. The batch is then
                                // abandoned, and its sections keep NeedsData = 1 for a later run,
                                // while the other batches continue.
                                foreach( var ex in aex.InnerExceptions) 
                                {
                                    ErrorLogger.ReportError(ex, nameof(RentarelNetDataAccess) + ".cs", nameof(SynchronizeSectionsNeedingDataAsync) + "()", "Parallel.ForEach() batch processing error");
                                }
                                
                            }
                            catch (Exception ex) 
                            {
                                ErrorLogger.ReportError(ex, nameof(RentarelNetDataAccess) + ".cs", nameof(SynchronizeSectionsNeedingDataAsync) + "()", "Parallel.ForEach() batch processing error");
                            }                                                                       
                        });
                }, 
                token);


            // The completion toast is shown even if some batches failed or the token was cancelled
            // mid-run.
            userDialogs.Toast(new ToastConfig(toastCompleteMessage) { BackgroundColor = System.Drawing.Color.FromArgb(44, 44, 44), MessageTextColor = System.Drawing.Color.White }.SetDuration(TimeSpan.FromSeconds(5)));

            return true;
        }

        /// <summary>
        /// Marks the given sections as attempted, fetches their HTML in one remote call and stores
        /// each result. It returns false only when the response or its Sections list is null, and
        /// true otherwise, including on cancellation or empty input.
        /// </summary>
        public async Task<bool> ProcessSectionsForContentAsync(IEnumerable<int> sectionIds, CancellationToken token = default(CancellationToken))
        {
            if (token.IsCancellationRequested)
            {
                return true;
            }

            if (sectionIds == null)
            {
                return true;
            }

            // The input is materialized once so the same ids feed both the SQL update and the
            // remote request.
            var sectionIdArray = sectionIds.ToArray();

            // This guard keeps SetDrugSummarySectionsAsTouched from receiving an empty list, which
            // would build an empty "in ()" clause.
            if (!sectionIdArray.Any())
            {
                return true;
            }

            //now sync the sections
            await SetDrugSummarySectionsAsTouched(sectionIdArray);

            await App.RefreshCredentials();
            var response = await MobileMethods.GetDrugSummarySectionsByIds(sectionIdArray);

            GetDrugSummarySectionsResponse results = response;

            if (results?.Sections == null)
            {
                return false;
            }

            // Each section is stored separately, each call taking the lock on its own, so other
            // database work can interleave between sections. Sections the server did not return
            // keep NeedsData = 1.
            foreach (var section in results.Sections)
            {
                if (token.IsCancellationRequested)
                {
                    return true;
                }

                await UpdateDrugSummarySectionContent(section.DrugSummarySectionId, section.SectionHtml);
            }

            return true;
        }
        /// <summary>
        /// Returns the single stored version row, or an unsaved default carrying the app version
        /// when none exists. It opens the connection and creates the version table if needed, so it
        /// can be called before InitializeDatabaseAsync.
        /// </summary>
        public async Task<DbDatabaseVersion> GetDatabaseVersionAsync()
        {
            await LockerSlim.WaitAsync();
            try
            {
                if (Connection == null)
                {
                    Connection = SQLiteConnectionHelper.GetConnection("ValroNixData.db3", true);
                }

                await Connection.CreateTableIfNotExistsAsync<DbDatabaseVersion>();
                var ver = await Connection.Table<DbDatabaseVersion>().FirstOrDefaultAsync() ?? new DbDatabaseVersion { AppVersion = CrossDevice.App.Version };
                return ver;
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        

        /// <summary>
        /// Runs the summary, class and label searches and merges them into one ranked list of at
        /// most limit entries. Lower Relevance ranks first, and ties are broken by each result's
        /// SortColumn.
        /// </summary>
        public async Task<DrugSummarySearchResults> SearchDrugSummaryAsync(string searchText, int limit)
        {
            // The lock is held across all three queries; the private search helpers take no lock
            // of their own and rely on this hold.
            await LockerSlim.WaitAsync();
            try
            {
                var results = new List<ILookupViewSearchResult>();

                // The three queries run concurrently and each appends under a lock on the shared
                // list, so AddRange calls never overlap. With limit 20, up to 60 rows are gathered
                // before the cut.
                var tasks = new Task[]
                {
                    GetDrugSummarySearchResults(searchText, limit).ContinueWith(t => { lock (results) { results.AddRange(t.Result); } }),
                    GetDrugClassSearchResults(searchText, limit).ContinueWith(t => { lock (results) { results.AddRange(t.Result); } }),
                    GetDrugLabelSearchResults(searchText, limit).ContinueWith(t => { lock (results) { results.AddRange(t.Result); } })
                };

                await Task.WhenAll(tasks);

                var result = new DrugSummarySearchResults
                {
                    Results = results.OrderBy(r => r.Relevance).ThenBy(r => r.SortColumn).Take(limit).ToList()
                };

                return result;

            }
            finally
            {
                LockerSlim.Release();
            }
        }

        async Task<IEnumerable<ILookupViewSearchResult>> GetDrugSummarySearchResults(string searchText, int limit)
        {
            // Scores: 1 when the generic name starts with the text, 2 when it contains it, 4 when
            // only the brand names contain it. SQLite LIKE ignores ASCII case by default, so "ami"
            // and "AMI" match alike.
            var sql = @"select 
                                         ds.DrugSummaryId
                                        ,ds.DrugSummaryVersionId
                                        ,gen.GenericName GenericName
                                        ,gen.BrandNames BrandNames
                                        ,case 
                                            when gen.GenericName like @searchtext || '%' then cast(1 as int)  			--matches starts in generic
                                            when gen.GenericName like '%' || @searchtext || '%' then cast(2 as int)  	--matches generic
                                            when gen.BrandNames like '%' || @searchtext || '%' then cast(4 as int)  	--matches other brands
                                            else cast(99 as int)
                                        end Relevance
                                    from
                                        drugSummary ds
                                    left outer join
                                        drugSummaryGeneric gen on gen.DrugSummaryId = ds.DrugSummaryId
                                    where
                                        gen.GenericName like '%' || @searchtext || '%'
                                        or
                                        gen.BrandNames like '%' || @searchtext || '%'
                                    limit @limit";

            // Arguments bind in order: searchText to the repeated @searchtext, then limit to
            // @limit. The where clause tests gen columns, so only summaries with a matching
            // generic row are returned.
            var results = await Connection.QueryAsync<DrugSummarySearchResult>(sql, searchText, limit);
            return results;
        }

        async Task<IEnumerable<ILookupViewSearchResult>> GetDrugClassSearchResults(string searchText, int limit)
        {
            // The join through LinkDrugSummaryClass limits results to classes linked to at least
            // one summary, and distinct keeps one row per class. The score is 1 for a name prefix
            // match and 4 otherwise.
            var sql = @" select distinct
                                         dc.ClassName DrugClass
                                        ,dc.DrugClassId
                                        ,case 		
                                            when dc.ClassName like @searchtext || '%' then cast(1 as int)  				
                                            when dc.ClassName like '%' || @searchtext || '%' then cast(4 as int)  	
                                            else cast(99 as int)
                                        end Relevance
                                    from 
                                        LinkDrugSummaryClass ldsc
                                    inner join 
                                        DrugClass dc on dc.DrugClassId = ldsc.DrugClassId
                                    where 
                                        dc.ClassName like '%' || @searchtext || '%'
                                    limit @limit";

            var results = await Connection.QueryAsync<DrugClassSearchResult>(sql, searchText, limit);
            return results;
        }

        async Task<IEnumerable<ILookupViewSearchResult>> GetDrugLabelSearchResults(string searchText, int limit)
        {
            // The join to FullLabelSection keeps only labels that have label content, and distinct
            // collapses the one row per section. The left join with the DrugSummaryId null test
            // drops labels already linked to a summary, so those are reached through the summary
            // instead.
            var sql = @" select distinct
                                         dl.DrugLabelId
                                        ,dl.DrugLabelVersionId
                                        ,dl.GenericName
                                        ,dl.BrandName
                                        ,case		
                                            when dl.GenericName like @searchtext || '%' then cast(2 as int)  		
                                            when dl.GenericName like '%' || @searchtext || '%' then cast(3 as int)   	
                                            when dl.BrandName like '%' || @searchtext || '%' then cast(4 as int) 
                                            else cast(99 as int)
                                        end Relevance
                                    from 
                                        DrugLabel dl
                                    join
                                        FullLabelSection fs on fs.DrugLabelID = dl.DrugLabelID --ensure content is available before including in search results
                                    left outer join
                                        LinkDrugSummaryDrugLabel dsdl ON dl.DrugLabelId = dsdl.DrugLabelId
                                    where 
                                        dsdl.DrugSummaryId is null
                                        and
                                        (
                                            dl.GenericName like '%' || @searchtext || '%'
                                            or
                                            dl.BrandName like '%' || @searchtext || '%'
                                        )
                                    limit @limit";

            var results = await Connection.QueryAsync<DrugLabelSearchResult>(sql, searchText, limit);
            return results;
        }


        /// <summary>
        /// Returns every stored column for all sections of one summary, including rows whose
        /// NeedsData flag is still set.
        /// </summary>
        public async Task<List<DbDrugSummarySection>> GetDrugSummarySectionsAsync(int drugSummaryId)
        {
            await LockerSlim.WaitAsync();
            try
            {
                var query = "select * from DrugSummarySection where DrugSummaryId = @DrugSummaryId";
                var results = await Connection.QueryAsync<DbDrugSummarySection>(query, drugSummaryId);
                return results;
            }
            finally
            {
                LockerSlim.Release();
            }
        }


        public async Task<List<int>> GetDrugSummarySectionIdsNeedingDataForDrugSummaryAsync(int drugSummaryId)
        {
            await LockerSlim.WaitAsync();
            try
            {
                // Maps into the DrugSummarySection type using only the listed columns, then keeps
                // just the ids of that summary's sections still waiting for HTML.
                var results = await Connection.QueryAsync<DrugSummarySection>("select DrugSummarySectionId, DrugSummaryId, NeedsData, LastSyncAttempt from DrugSummarySection where NeedsData = 1 and DrugSummaryId = @drugSummaryId", drugSummaryId);
                return results.Select(r => r.DrugSummarySectionId).ToList();
            }
            finally
            {
                LockerSlim.Release();
            }
        }


        public async Task<List<int>> GetDrugSummarySectionIdsNeedingDataAsync()
        {
            await LockerSlim.WaitAsync();
            try
            {
                // Same query as the per-summary version without the summary filter; it supplies
                // the full work list for SynchronizeSectionsNeedingDataAsync.
                var results = await Connection.QueryAsync<DrugSummarySection>("select DrugSummarySectionId, DrugSummaryId, NeedsData, LastSyncAttempt from DrugSummarySection where NeedsData = 1");
                return results.Select(r => r.DrugSummarySectionId).ToList();
            }
            finally
            {
                LockerSlim.Release();
            }
        }


        public async Task<int> SetDrugSummarySectionsAsTouched(IEnumerable<int> sectionIds)
        {
            await LockerSlim.WaitAsync();
            try
            {
                // The ids are joined into an inline list; for example [3, 7] gives "in (3,7)".
                // date('now') stores the current UTC date only, as YYYY-MM-DD. The caller must
                // pass at least one id.
                var updated = await Connection.ExecuteAsync($"update DrugSummarySection set LastSyncAttempt=date('now') where DrugSummarySectionId in ({string.Join(",", sectionIds)})");
                return updated;
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        public async Task<int> UpdateDrugSummarySectionContent(int sectionId, string content)
        {
            await LockerSlim.WaitAsync();
            try
            {
                // Clearing NeedsData here is the only shown step that takes a section off the
                // pending list. Arguments bind in order, content to @content and then sectionId to
                // @sectionId.
                var updated = await Connection.ExecuteAsync("update DrugSummarySection set NeedsData=0, SectionHtml=@content where DrugSummarySectionId=@sectionId", content, sectionId);
                return updated;
            }
            finally
            {
                LockerSlim.Release();
            }
        }
        public async Task<List<DbLegalTextLookUp>> GetLegalTextAsync()
        {
            await LockerSlim.WaitAsync();
            try
            {
                // Returns every legal text row, active or not, ordered by its id.
                return await Connection.Table<DbLegalTextLookUp>().OrderBy(row => row.LegalTextLookUpId)
                                                                      .ToListAsync();
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        public async Task<IEnumerable<IFullLabelSection>> GetFullLabelSectionsAsync(int drugLabelId)
        {
            await LockerSlim.WaitAsync();
            IEnumerable<IFullLabelSection> results;

            try
            {
                var query = "select * from FullLabelSection where DrugLabelId = @DrugLabelID order by SortOrder";
                // ConfigureAwait(false) lets the continuation run off the calling context, and the
                // finally block still releases the lock there. Rows come back in SortOrder.
                results = await Connection.QueryAsync<DbFullLabelSection>(query, drugLabelId).ConfigureAwait(false);

            }
            finally
            {
                LockerSlim.Release();
            }

            return results;
        }

        public async Task<DbDrugLabel> GetDrugLabelInfoAsync(int drugLabelId)
        {
            await LockerSlim.WaitAsync();
            try
            {
                // Returns the label with the given id, or null when it is not stored locally.
                return await Connection.Table<DbDrugLabel>().OrderBy(row => row.DrugLabelId)
                                                                .Where(row => row.DrugLabelId == drugLabelId)
                                                                .FirstOrDefaultAsync();
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        public async Task<List<DbDrugLabel>> GetRelatedDrugLabelsAsync(int drugSummaryId, bool disOnly = true)
        {
            // The SQL is built before the lock is taken, so string work does not extend the lock
            // hold.
            var sb = new StringBuilder(@"select 
	                                        dl.* 
                                        from 
	                                        DrugLabel dl
                                        inner join 
	                                        LinkDrugSummaryDrugLabel dsdl on dl.DruglabelId = dsdl.DrugLabelId
                                        where 
	                                        dsdl.DrugSummaryId = @DrugSummaryId");

            // When disOnly is true (the default), labels flagged Hidden are left out.
            if (disOnly)
            {
                sb.Append(" AND dl.Hidden = 0 ");
            }

            await LockerSlim.WaitAsync();
            try
            {
                var result = await Connection.QueryAsync<DbDrugLabel>(sb.ToString(), drugSummaryId).ConfigureAwait(false);
                return result;

            }
            finally
            {
                LockerSlim.Release();
            }
        }

        public async Task<IDrugSummaryInfo> GetDrugSummaryAsync(int drugSummaryId)
        {
            await LockerSlim.WaitAsync();
            try
            {
                // MonographName is filled from the generic name, not from the DrugSummary column
                // of that name. The inner join means a summary with no generic row yields null.
                var query = @"select ds.DrugSummaryId
                            ,ds.DrugSummaryVersionId
                            ,gen.GenericName MonographName 
                            ,gen.GenericName
                            ,gen.BrandNames
                            from DrugSummary ds
                            join DrugSummaryGeneric gen on gen.DrugSummaryId = ds.DrugSummaryId
                            where ds.DrugSummaryId = @DrugSummaryId
                           ";
                

                // If several generic rows exist for the summary, only the first one returned is
                // used.
                var drugSummary = await Connection.QueryAsync<DrugSummarySearchInfo>(query, drugSummaryId);
                return drugSummary.FirstOrDefault();

            }
            finally
            {
                LockerSlim.Release();
            }

        }

        public async Task<List<DrugSummarySearchInfo>> GetDrugSummaryByClassIdAsync(int drugClassId)
        {
            await LockerSlim.WaitAsync();
            try
            {
                // The returned MonographName is the generic name, but rows are ordered by the
                // DrugSummary table's own MonographName column.
                var query = @"select ds.DrugSummaryId
                              ,ds.DrugSummaryVersionId
                              ,gen.GenericName MonographName 
                              ,gen.GenericName
                              ,gen.BrandNames
                            from DrugSummary ds
                            join DrugSummaryGeneric gen on gen.DrugSummaryID = ds.DrugSummaryId
                                 inner join LinkDrugSummaryClass dsc
                                 on dsc.DrugSummaryId = ds.DrugSummaryId
                            where dsc.DrugClassId = @DrugClassId
                            order by ds.MonographName
                           ";
                
                var drugSummaryList = await Connection.QueryAsync<DrugSummarySearchInfo>(query, drugClassId);
                
                
                return drugSummaryList;

            }
            finally
            {
                LockerSlim.Release();
            }

        }

        /// <summary>
        /// Pass-through to the remote service after refreshing credentials; it does not read or
        /// write the local database, so it takes no lock.
        /// </summary>
        public async Task<GetFullLabelResponse> GetFullLabelAsync(int drugLabelId, bool contentOnly = true)
        {
            await App.RefreshCredentials();

            var response = await MobileMethods.GetFullLabelAsync(drugLabelId, true);
            GetFullLabelResponse results = response;

            return results;
        }

        /// <summary>
        /// Remote product search; ConfigureAwait(false) means the caller may resume off the UI
        /// context.
        /// </summary>
        public async Task<GetGSDDProductsResponse> GetGsddProductsAsync(string productNameContains, int limit)
        {
            await App.RefreshCredentials();
            var response = await MobileMethods.GetGsddProductsAsync(productNameContains, limit).ConfigureAwait(false);
            GetGSDDProductsResponse results = response;
            return results;
        }

        /// <summary>
        /// Remote interaction lookup for the given product id list; the three flags are forwarded
        /// unchanged.
        /// </summary>
        public async Task<GetInteractionResponse> GetInteractionAsync(string productIdList, bool includeLifeStyle, bool includeProfessionalNotes, bool includeConsumerNotes)
        {
            await App.RefreshCredentials();

            var response = await MobileMethods.GetInteractionAsync(productIdList, includeLifeStyle, includeProfessionalNotes, includeConsumerNotes);
            GetInteractionResponse results = response;

            return results;
        }

        /// <summary>
        /// Remote fetch of the pill lookup data, after a credential refresh.
        /// </summary>
        public async Task<GetPillLookupResponse> GetPillLookupAsync()
        {
            await App.RefreshCredentials();

            var response = await MobileMethods.GetPillLookupAsync();
            GetPillLookupResponse results = response;

            return results;
        }

        /// <summary>
        /// Remote pill identification; every filter argument is forwarded unchanged to the service.
        /// </summary>
        public async Task<GetPillIdentifierResponse> GetProductIdentifier(string imprint1, string imprint2, int drugColorId, int drugShapeId, int drugScoringId, string appUrl, string thumbNailFolder, int limit)
        {
            await App.RefreshCredentials();

            var response = await MobileMethods.GetProductIdentifierAsync(imprint1, imprint2, drugColorId, drugShapeId, drugScoringId, appUrl, thumbNailFolder, limit);
            GetPillIdentifierResponse results = response;

            return results;
        }

        /// <summary>
        /// Returns the summary-to-label link rows for one summary; an empty list means no labels
        /// are linked locally.
        /// </summary>
        public async Task<List<DbLinkDrugSummaryDrugLabel>> GetDrugLabelIdAsync(int drugSummaryId)
        {
            await LockerSlim.WaitAsync();
            try
            {
                return await Connection.Table<DbLinkDrugSummaryDrugLabel>().Where(row => row.DrugSummaryId == drugSummaryId)
                                                                           .ToListAsync();
            }
            finally
            {
                LockerSlim.Release();
            }
        }

        /// <summary>
        /// Remote fetch of legacy summary mappings, after a credential refresh; nothing is stored
        /// locally.
        /// </summary>
        public async Task<GetLegacyDrugSummaryMappingsResponse> GetLegacyDrugSummaryMappingsAsync()
        {
            await App.RefreshCredentials();

            var response = await MobileMethods.GetLegacyDrugSummaryMappingsAsync();
            GetLegacyDrugSummaryMappingsResponse results = response;

            return results;

        }

        public async Task<IEnumerable<DbLookupDrugSummarySection>> GetLookupDrugSummarSections()
        {
            await LockerSlim.WaitAsync();
            try
            {
                // Only section types that are both Active and not Hidden are returned, in whatever
                // order SQLite yields them.
                var sectionSql = "SELECT * from LookupDrugSummarySection where Active=1 and Hidden=0";
                var sections =  await Connection.QueryAsync<DbLookupDrugSummarySection>(sectionSql);
                return sections;
            }
            finally
            {
                LockerSlim.Release();
            }
        }
    }
}
