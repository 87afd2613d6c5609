using System;
using System.Collections.Generic;
using System.Linq;
using ValroNix.API.Client;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using AutoMapper;
using Akavache;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using EightBot.BigBang;
using ReactiveUI;
using ValroNix.Models;
using ValroNix.MobileCore.ViewModels;
using ValroNix.MobileCore.ViewModels.RateMatrix;
using ValroNix.MobileCore.ViewModels.RepairOperation;
using ModernHttpClient;
using System.Net.Http;
using ValroNix.MobileCore.Values;
using Humanizer;
using System.Threading.Tasks;
using ValroNix.MobileCore.ViewModels.Estimates;
using System.Reactive.Disposables;
using Plugin.Share;
using Acr.UserDialogs;
#if __ANDROID__
using Android.Content.Res;
#endif

namespace ValroNix.MobileCore
{
	public partial class ValroNixRepository
	{
		#region Nested Classes
		#endregion
		#region Local Properties
		#endregion
		#region Constructors/Destructors
		#endregion
		#region Local Methods
		private async Task FlushCaches()
		{
			await BlobCache.InMemory.Flush();
			await BlobCache.LocalMachine.Flush();
		}

		private async Task SetAppSettings(IList<AppSettingModel> settings)
		{
			if (settings != null)
			{
				await BlobCache.InMemory.InsertObject<IList<AppSettingModel>>(CacheKey_AppSettings, settings);
			}
		}

		private async Task<string> GetAppSetting(string key)
		{
			if (string.IsNullOrEmpty(key))
				return null;

			try
			{
				var settings = await BlobCache.InMemory.GetObject<IList<AppSettingModel>>(CacheKey_AppSettings);

				return (settings.FirstOrDefault(x => x.Key.Equals(key)))?.Value;
			}
			catch
			{
				return null;
			}
		}
		#endregion
	}
}
