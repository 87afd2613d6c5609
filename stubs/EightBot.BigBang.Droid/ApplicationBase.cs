// Stand-in for EightBot.BigBang.Droid's ApplicationBase: an Application that sets up the app's services
// when it is created.
using System;
using Android.Runtime;

namespace EightBot.BigBang.Droid
{
    public abstract class ApplicationBase : Android.App.Application
    {
        protected ApplicationBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            SetupServices();
        }

        protected abstract void SetupServices();
    }
}
