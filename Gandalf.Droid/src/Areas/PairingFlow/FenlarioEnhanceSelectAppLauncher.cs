/*
 * Reuses DroidPairingFlowAppLauncher with a fixed package id instead of the resource string, so
 * CanOpenApp, OpenApp and OpenStore all target that package.
 */
using System;
using Android.Content;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.Utils;

namespace Gandalf.Droid.Areas.PairingFlow
{
    /// <summary>
    /// An implementation of the <see cref="IFenlarioEnhanceSelectAppLauncher" />.
    /// </summary>
    public class FenlarioEnhanceSelectAppLauncher: DroidPairingFlowAppLauncher, IFenlarioEnhanceSelectAppLauncher
    {
        public FenlarioEnhanceSelectAppLauncher(Context context, IAppLauncher appLauncher): base(context, appLauncher)
        {
        }

        public override string ApplicationId => "com.lively.app";
    }
}
