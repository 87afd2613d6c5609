// Stand-in for Gcm.Client, plain: this device has no Google services, so CheckDevice fails as the
// library does on such a phone, and nothing registers for push messages.
using System;
using Android.Content;

namespace Gcm.Client
{
    public static class GcmClient
    {
        public static void CheckDevice(Context context) =>
            throw new InvalidOperationException("Device does not have package com.google.android.gsf");

        public static void CheckManifest(Context context)
        {
        }

        public static void Register(Context context, params string[] senderIds)
        {
        }
    }
}
