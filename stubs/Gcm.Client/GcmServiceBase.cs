// Stand-in for Gcm.Client's service and receiver bases, plain: the phone has no Google services, so no
// push message or registration result ever arrives. Were one broadcast to the receiver, it would hand
// it to a new instance of its service, which calls the override for it (registered, unregistered,
// error, message) as the library does.
using System;
using Android.App;
using Android.Content;

namespace Gcm.Client
{
    public abstract class GcmServiceBase : Service
    {
        protected GcmServiceBase(params string[] senderIds)
        {
            SenderIds = senderIds;
        }

        internal string[] SenderIds { get; }

        protected abstract void OnRegistered(Context context, string registrationId);

        protected abstract void OnUnRegistered(Context context, string registrationId);

        protected abstract void OnMessage(Context context, Intent intent);

        protected abstract void OnError(Context context, string errorId);

        internal void Handle(Context context, Intent intent)
        {
            switch (intent.Action)
            {
                case "com.google.android.c2dm.intent.REGISTRATION":
                    var error = intent.GetStringExtra("error");
                    var unregistered = intent.GetStringExtra("unregistered");
                    if (error != null)
                    {
                        OnError(context, error);
                    }
                    else if (unregistered != null)
                    {
                        OnUnRegistered(context, unregistered);
                    }
                    else
                    {
                        OnRegistered(context, intent.GetStringExtra("registration_id"));
                    }
                    break;
                case "com.google.android.c2dm.intent.RECEIVE":
                    OnMessage(context, intent);
                    break;
            }
        }
    }

    public abstract class GcmBroadcastReceiverBase<TService> : BroadcastReceiver where TService : GcmServiceBase
    {
        public override void OnReceive(Context context, Intent intent) => ((GcmServiceBase)Activator.CreateInstance(typeof(TService))).Handle(context, intent);
    }
}
