/*
 * Runs XBLE actions on the main thread through an MvvmCross dispatcher and hands back their result
 * synchronously.
 */
using System;
using MvvmCross.Base;
using CyveZo.App.BLE.XPlatform.RemoteCommunication;
using System.Threading.Tasks;
using CyveZo.App.HI.Interfaces;


namespace Gandalf.OpenTok.RemoteDevice
{
    public class XBLEMainThreadInvoker : IXBLEInvoker
    {
        private IMvxMainThreadDispatcher dispatcher;
        public XBLEMainThreadInvoker(IMvxMainThreadDispatcher aDispatcher)
        {
            dispatcher = aDispatcher;
        }

        public T Invoke<T>(IXBLAction<T> action)
        {
            var completionSource = new TaskCompletionSource<T>();
            dispatcher.RequestMainThreadAction(() =>
            {
                try
                {
                    completionSource.SetResult(action());
                }
                catch (Exception ex)
                {
                    completionSource.SetException(ex);
                }
            }, true);
            // Blocks the calling thread until the queued action finishes; the TaskCompletionSource
            // carries either the return value or the thrown exception, which Result rethrows
            // wrapped in an AggregateException.
            return completionSource.Task.Result;
        }
    }
}
