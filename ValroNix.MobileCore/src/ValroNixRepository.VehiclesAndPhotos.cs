/*
 * Moves vehicles, photos and signatures between the mobile view models and the remote API. Each
 * API-backed method builds a fresh client with BuildApiClientAsync(false) and disposes it when its
 * using block ends. It then sends one request and checks the response's Success flag and payload
 * before mapping the returned model back with AutoMapper, usually on a thread-pool task.
 * Unsuccessful responses come back as null, false or an empty string instead of an exception
 * raised here. DownloadPhotoAsync is the exception: it skips the API client and fetches raw image
 * bytes over HTTP.
 */
using System;
using System.Threading.Tasks;
using ValroNix.API.Client;
using ModernHttpClient;
using Splat;
using ValroNix.MobileCore.ViewModels.Photos;
using ValroNix.Models;
using AutoMapper;
using ValroNix.MobileCore.ViewModels.Vehicles;
using VehicleModel = ValroNix.Models.VehicleModel;

namespace ValroNix.MobileCore
{
    public partial class ValroNixRepository
    {
        /// <summary>
        /// Sends new vehicles (VehicleId 0) to AddVehicle and existing ones to UpdateVehicle, then
        /// maps the server's returned model back to a view model. It returns null when the chosen
        /// call fails or returns no body, so callers should not assume the original vehicle was
        /// saved.
        /// </summary>
        public async Task<Vehicle> SaveVehicleAsync(Vehicle vehicle, System.Threading.CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                // The view-model-to-API mapping runs on a thread-pool task so the mapping work
                // stays off the caller's thread.
                var mapped = await Task.Run(() => Mapper.Map<VehicleModel>(vehicle)).ConfigureAwait(false);

                // Stays null unless the chosen call both succeeded and returned a model; the check
                // after the branch relies on that to pick between mapping and null.
                VehicleModel updatedVehicle = null;
                if(vehicle.VehicleId == 0)
                {
                    var apiResult = await apiClient.AddVehicle(mapped, cancellationToken).ConfigureAwait(false);
                    if(apiResult.Success && apiResult.Result != null)
                    {
                        updatedVehicle = apiResult.Result;
                    }
                }
                else
                {
                    var apiResult = await apiClient.UpdateVehicle(mapped, cancellationToken).ConfigureAwait(false);
                    if(apiResult.Success && apiResult.Result != null)
                    {
                        updatedVehicle = apiResult.Result;
                    }
                }

                if(updatedVehicle != null)
                {
                    return await Task.Run(() => Mapper.Map<Vehicle>(updatedVehicle)).ConfigureAwait(false);
                }
                return null;
            }
        }

        /// <summary>
        /// Sends the scanned VIN to the scan-specific GetVehicleByScan endpoint. The VIN overload
        /// of LoadVehicleAsync below uses GetVehicle instead. Returns null when the lookup fails or
        /// finds nothing.
        /// </summary>
        public async Task<ValroNix.MobileCore.ViewModels.Vehicles.Vehicle> LoadVehicleViaVinScanAsync(string vin, System.Threading.CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var addResult = await apiClient.GetVehicleByScan(vin, cancellationToken).ConfigureAwait(false);
                if (addResult.Success && addResult.Result != null)
                {
                    var vehicle = await Task.Run(() =>
                    {
                        return Mapper.Map<ValroNix.MobileCore.ViewModels.Vehicles.Vehicle>(addResult.Result);
                    }).ConfigureAwait(false);

                    return vehicle;
                }

                return null;
            }
        }
        /// <summary>
        /// Looks a vehicle up by VIN through GetVehicle and maps the result, or returns null on an
        /// unsuccessful or empty response.
        /// </summary>
        public async Task<ValroNix.MobileCore.ViewModels.Vehicles.Vehicle> LoadVehicleAsync(string vin, System.Threading.CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var getResult = await apiClient.GetVehicle(vin, cancellationToken).ConfigureAwait(false);
                if (getResult.Success && getResult.Result != null)
                {
                    var vehicle = await Task.Run(() =>
                    {
                        return Mapper.Map<ValroNix.MobileCore.ViewModels.Vehicles.Vehicle>(getResult.Result);
                    }).ConfigureAwait(false);

                    return vehicle;
                }

                return null;
            }
        }
        /// <summary>
        /// Same lookup as the VIN overload but keyed by the numeric vehicle id.
        /// </summary>
        public async Task<ValroNix.MobileCore.ViewModels.Vehicles.Vehicle> LoadVehicleAsync(int vehicleId, System.Threading.CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var getResult = await apiClient.GetVehicle(vehicleId, cancellationToken).ConfigureAwait(false);
                if (getResult.Success && getResult.Result != null)
                {
                    var vehicle = await Task.Run(() =>
                    {
                        return Mapper.Map<ValroNix.MobileCore.ViewModels.Vehicles.Vehicle>(getResult.Result);
                    }).ConfigureAwait(false);

                    return vehicle;
                }

                return null;
            }
        }

        /// <summary>
        /// Creates a new native HTTP handler for each call, with gzip and deflate decompression
        /// turned on. It streams the response straight into BitmapLoader, passing the optional
        /// desired width and height through. Any exception is swallowed and null is returned,
        /// whether from a bad URL, a network failure, the non-success status that GetStreamAsync
        /// throws on, or an image that cannot be decoded. It takes no cancellation token.
        /// </summary>
        public async Task<IBitmap> DownloadPhotoAsync(string url, float? desiredWidth = null, float? desiredHeight = null)
        {
            try
            {
                var nativeHandler = new NativeMessageHandler()
                {
                    AutomaticDecompression = System.Net.DecompressionMethods.Deflate | System.Net.DecompressionMethods.GZip,
                };

                using (var hc = new System.Net.Http.HttpClient(nativeHandler))
                {
                    using (var stream = await hc.GetStreamAsync(url))
                    {
                        // The load is awaited inside both using blocks, so the response stream and
                        // the client stay open until decoding finishes.
                        return await BitmapLoader.Current.Load(stream, desiredWidth, desiredHeight);
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Uses HasResult() rather than a null check to decide whether there is a photo to map. It
        /// returns null otherwise.
        /// </summary>
        public async Task<PhotoInformation> LoadPhotoInformationAsync(int photoId, System.Threading.CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var result = await apiClient.GetPhoto(photoId, cancellationToken).ConfigureAwait(false);
                if (result.Success && result.HasResult())
                {
                    var photoInfo = await Task.Run(() =>
                    {
                        return AutoMapper.Mapper.Map<PhotoInformation>(result.Result);
                    }).ConfigureAwait(false);

                    return photoInfo;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the boolean payload of the DeletePhoto response as it stands.
        /// </summary>
        public async Task<bool> DeletePhotoInformation(int photoId, System.Threading.CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var result = await apiClient.DeletePhoto(photoId, cancellationToken).ConfigureAwait(false);
                return result.Result;
            }
        }

        /// <summary>
        /// Clears a photo by sending UpdatePhoto with empty arrays for both the original and the
        /// marked-up image, keeping the estimate id, photo id and name. Returns true only for a
        /// non-null, successful response that carries a result.
        /// </summary>
        public async Task<bool> ClearPhotoInformation(int estimateId, int photoId, string photoName, System.Threading.CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var result = await apiClient.UpdatePhoto(estimateId, photoId, photoName, new byte[0], new byte[0], cancellationToken).ConfigureAwait(false);
                return (result != null && result.Success && result.HasResult());
            }
        }

        /// <summary>
        /// Picks add or update from the mapped model's Id, not from PhotoId. Id 0 goes to AddPhoto
        /// together with the name and both image arrays. Any other Id goes to UpdatePhoto, which
        /// reads PhotoId.Value, so PhotoId must be set on that path or an InvalidOperationException
        /// is thrown.
        /// </summary>
        public async Task<PhotoInformation> SavePhotoAsync(PhotoInformation photoToAdd, System.Threading.CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                // This mapping runs synchronously on the calling thread, unlike the mapping of the
                // response further down.
                var mapped = Mapper.Map<PhotoModel>(photoToAdd);

                var result = (mapped.Id == 0) ?
                                await apiClient.AddPhoto(mapped, photoToAdd.Name, photoToAdd.OriginalPhoto, photoToAdd.MarkedUpPhoto, cancellationToken).ConfigureAwait(false) :
                                await apiClient.UpdatePhoto(photoToAdd.EstimateId, photoToAdd.PhotoId.Value, photoToAdd.Name, photoToAdd.OriginalPhoto, photoToAdd.MarkedUpPhoto, cancellationToken).ConfigureAwait(false);

                if (result.Success && result.HasResult())
                {
                    var photoInfo = await System.Threading.Tasks.Task
                        .Run(() => AutoMapper.Mapper.Map<PhotoInformation>(result.Result))
                        .ConfigureAwait(false);

                    return photoInfo;
                }
                return null;
            }
        }

        /// <summary>
        /// Passes the nullable related-damage flag through unchanged, so null is sent as null.
        /// Returns the server's updated photo information, or null when the call fails.
        /// </summary>
        public async Task<PhotoInformation> SetPhotoRelatedDamage(int estimateId, int photoId, bool? relatedDamage, System.Threading.CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var result = await apiClient.SetPhotoRelatedDamage(estimateId, photoId, relatedDamage, cancellationToken).ConfigureAwait(false);
                if (result.Success && result.HasResult())
                {
                    var photoInfo = await Task.Run(() =>
                    {
                        return Mapper.Map<PhotoInformation>(result.Result);
                    }).ConfigureAwait(false);

                    return photoInfo;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the string the server sends back for the stored signature. When the call fails
        /// or the string is null or empty, it returns string.Empty instead, so callers test for
        /// empty rather than null.
        /// </summary>
        public async Task<string> AddSignature(int estimateId, byte[] signatureImage, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var result = await apiClient.AddSignature(estimateId, signatureImage, cancellationToken).ConfigureAwait(false);
                if (result.Success && result.HasResult() && !string.IsNullOrEmpty(result.Result))
                {
                    return result.Result;
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// Yields true only when the call succeeded, carried a result, and that result is itself
        /// true.
        /// </summary>
        public async Task<bool> DeleteSignature(int estimateId, System.Threading.CancellationToken cancellationToken)
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var result = await apiClient.DeleteSignature(estimateId, cancellationToken).ConfigureAwait(false);
                return (result.Success && result.HasResult() && result.Result);
            }
        }

        /// <summary>
        /// Same flow as AddSignature but attaches the signature to a quote id; failure again yields
        /// string.Empty.
        /// </summary>
        public async Task<string> AddSignatureToQuote(int quoteId, byte[] signatureImage, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            using (var apiClient = await BuildApiClientAsync(false).ConfigureAwait(false))
            {
                var result = await apiClient.AddSignatureToQuote(quoteId, signatureImage, cancellationToken).ConfigureAwait(false);
                if (result.Success && result.HasResult() && !string.IsNullOrEmpty(result.Result))
                {
                    return result.Result;
                }

                return string.Empty;
            }
        }
    }
}
