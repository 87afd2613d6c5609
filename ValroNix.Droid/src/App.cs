 using System;
 
 using Android.App;
 using Android.Content;
 using Android.Util;
 using Android.Runtime;
 using EightBot.BigBang;
 using EightBot.BigBang.Droid;
 using EightBot.BigBang.Droid.Services;
 using EightBot.BigBang.Interfaces;
 using ReactiveUI;
 using Splat;
 using EightBot.BigBang.Services;
 using EightBot.BigBang.Analytics.Droid;
 using ValroNix.MobileCore.Helpers;
 using Microsoft.AppCenter;
 using Microsoft.AppCenter.Analytics;
 using Microsoft.AppCenter.Crashes;
 using Gcm.Client;
 
 namespace ValroNix.Droid
 {
     [Application]
     public class App : ApplicationBase, Android.App.Application.IActivityLifecycleCallbacks
     {
         public App(IntPtr javaReference, JniHandleOwnership transfer ) : base(javaReference, transfer)
         {
 
         }
 
         public override void OnCreate()
         {
             base.OnCreate();
 
             this.RegisterActivityLifecycleCallbacks(this);
 
             #if DEBUG
             using (var actMgr = GetSystemService(Context.ActivityService) as ActivityManager)
             {
                 var memInfo = new ActivityManager.MemoryInfo();
                 actMgr.GetMemoryInfo(memInfo);
             }
             #endif
 
             RxApp.SuspensionHost.CreateNewAppState = () => new AppState { };
             RxApp.SuspensionHost.SetupDefaultSuspendResume();
 
             try
             {
                 GcmClient.CheckDevice(this);
                 GcmClient.CheckManifest(this);
                 GcmClient.Register(this,Constants.Identifiers.GooglePlayAppId);
             }
             catch (Exception)
             {
             }
         }
 
         public override void OnTerminate()
         {
             base.OnTerminate();
             this.UnregisterActivityLifecycleCallbacks(this);
         }
 
         public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState)
         {
             Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
         }
 
         public void OnActivityDestroyed(Activity activity)
         {
         }
 
         public void OnActivityPaused(Activity activity)
         {
 
         }
 
         public void OnActivityResumed(Activity activity)
         {
             Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
         }
 
         public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState)
         {
 
         }
 
         public void OnActivityStarted(Activity activity)
         {
             Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
         }
 
         public void OnActivityStopped(Activity activity)
         {
 
         }
 
         protected override void SetupServices()
         {
             Splat.Locator.CurrentMutable.RegisterLazySingleton(() => new AndroidDeviceInfo(Android.App.Application.Context), typeof(IDeviceInfo));
             Splat.Locator.CurrentMutable.RegisterLazySingleton(() => new DebugDiagnosticsAnalytics(), typeof(IAnalytics));
 	        Splat.Locator.CurrentMutable.RegisterLazySingleton(() => new AppCenterAnalytics(() => AppCenter.Start("YOUR_APPCENTER_APP_SECRET",
 		             typeof(Analytics), typeof(Crashes))), typeof(IAnalytics));
             Splat.Locator.CurrentMutable.RegisterLazySingleton(() => new Googlelytics(Android.App.Application.Context, "UA-00000000-0"), typeof(IAnalytics));
 
             foreach (var analytic in ((Splat.IDependencyResolver)Splat.Locator.CurrentMutable).GetServices<IAnalytics>())
             {
                 analytic.Init();
             }
             
         }
     }
 }
