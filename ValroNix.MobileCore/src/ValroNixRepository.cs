/*
 * A shared, lazily created repository holds cache-key names, the push-notification token, the
 * current estimates menu and a one-slot lock. Every instance comes through Current, and creating
 * it runs InitializeMapping. Setting the token broadcasts it to ReactiveUI subscribers.
 * MapToUpdate copies one model onto another through AutoMapper.
 */
using AutoMapper;
using System.Reactive.Linq;
using ValroNix.MobileCore.Services;
using ValroNix.Models;
using Humanizer;
using ValroNix.MobileCore.ViewModels;
using ReactiveUI;
using System.Threading;
using ValroNix.MobileCore.ViewModels.Estimates;
using ValroNix.Models.Enums;
using ValroNix.API.Client;

namespace ValroNix.MobileCore
{
	public partial class ValroNixRepository
	{
		#region Constants
		private const string ClassName = "ValroNixRepository";
		private const string CacheKey_EstimateLimit = "CacheKey_EstimateLimit";
		private const string CacheKey_EstimateWarning = "CacheKey_EstimateWarning";
		private const string CacheKey_CurrentAccount = "CacheKey_CurrentAccount";
		private const string CacheKey_RateMatrices = "RateMatricesList";
		/// <summary>
		/// A format string whose {0} slot takes a value, giving one cache entry per value.
		/// </summary>
		private const string CacheKey_RateMatrix = "RateMatrix_{0}";
		private const string CacheKey_AppSettings = "CacheKey_AppSettings";
		/// <summary>
		/// A format string whose {0} slot follows the name with no separator.
		/// </summary>
		private const string CacheKey_VehiclePanels = "CacheKey_VehiclePanels{0}";

		private const string CacheKey_AppSettings_StartDateOfEstimateRentarelTax = "StartDateOfEstimateRentarelTax";
		#endregion
		#region vars and Public
		bool mappingInitialized = false;
		public bool MappingInitialized
		{
			get { return mappingInitialized; }
			set { mappingInitialized = value; }
		}
		string _pushNotificationDeviceToken;
		public string PushNotificationDeviceToken
		{
			get { return _pushNotificationDeviceToken; }
			set
			{
				_pushNotificationDeviceToken = value;
				// Broadcasts on ReactiveUI's MessageBus under this contract, so only listeners
				// registered with it receive the token. It sends on every set, even if the value
				// has not changed.
				MessageBus.Current.SendMessage(_pushNotificationDeviceToken, "PUSH_NOTIFICATION_REGISTRATION_ID");
			}
		}

		EstimatesMenu _currentEstimatesMenu;
		public EstimatesMenu CurrentEstimatesMenu
		{
			// Creates a menu on first read, so the getter never returns null. Setting null makes
			// the next read create a fresh menu.
			get { return _currentEstimatesMenu ?? (_currentEstimatesMenu = new EstimatesMenu()); }
			set { _currentEstimatesMenu = value; }
		}


		static ValroNixRepository _current;
		// Singleton shared instance of the repository
		public static ValroNixRepository Current => _current ?? (_current = new ValroNixRepository());

		/// <summary>
		/// An initial count of 1 admits one holder at a time.
		/// </summary>
		SemaphoreSlim mutex = new SemaphoreSlim(1);

		// Cleared by a failed vehicle-panel fetch and read by its cached wrappers.
		bool success = true;

		/// <summary>
		/// A client signed in with the stored login, built as BuildApiClientAsync builds one, for
		/// the calls that do not build and dispose their own.
		/// </summary>
		APIClient Client => BuildApiClientAsync().GetAwaiter().GetResult();
		#endregion

		/// <summary>
		/// Being private, the constructor can only run through Current.
		/// </summary>
		private ValroNixRepository()
		{
			InitializeMapping();
		}

		public void MapToUpdate<T>(T modelIn, T modelOut)
		{
			// Writes modelIn's values into the existing modelOut object instead of returning a new
			// one.
			Mapper.Map(modelIn, modelOut);
		}
	}
}
