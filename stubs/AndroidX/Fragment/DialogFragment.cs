// Stand-in for AndroidX: androidx.fragment.app.DialogFragment (a fragment shown in its own dialog).
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/DialogFragment")]
    public class DialogFragment : Fragment
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;
        public const int StyleNoFrame = 2;
        public const int StyleNoInput = 3;

        bool dismissed = true;
        bool shownByMe;
        bool cancelable = true;

        public DialogFragment() { }
        public DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }
        public virtual bool ShowsDialog { get; set; } = true;
        public virtual int Theme { get; private set; }
        public int Style { get; private set; }

        public virtual bool Cancelable
        {
            get => cancelable;
            set
            {
                cancelable = value;
                Dialog?.SetCancelable(value);
            }
        }

        /// <summary>
        /// Style is only stored in this stub and never applied to the dialog. AndroidX also drops
        /// the title for the no-title and no-frame styles.
        /// </summary>
        public virtual void SetStyle(int style, int theme)
        {
            Style = style;
            if (theme != 0)
            {
                Theme = theme;
            }
        }

        /// <summary>Adds this fragment to the manager under the tag; its dialog shows when the fragment starts.</summary>
        public virtual void Show(FragmentManager manager, string tag)
        {
            dismissed = false;
            shownByMe = true;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        /// <summary>
        /// The commit id is not kept, so a later Dismiss only removes the fragment. AndroidX pops
        /// the back stack entry when the transaction was added to it.
        /// </summary>
        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            dismissed = false;
            shownByMe = true;
            transaction.Add(this, tag);
            return transaction.Commit();
        }

        public virtual void Dismiss() => DismissInternal(false);
        public virtual void DismissAllowingStateLoss() => DismissInternal(true);

        void DismissInternal(bool allowStateLoss)
        {
            if (dismissed)
            {
                return;
            }
            dismissed = true;
            shownByMe = false;
            if (Dialog != null)
            {
                Detach(Dialog);
                Dialog.Dismiss();
            }
            if (HostManager != null && HostManager.IsAdded(this))
            {
                var transaction = HostManager.BeginTransaction().Remove(this);
                if (allowStateLoss)
                {
                    transaction.CommitAllowingStateLoss();
                }
                else
                {
                    transaction.Commit();
                }
            }
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(RequireContext(), Theme);

        public virtual void OnCancel(IDialogInterface dialog) { }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!dismissed)
            {
                DismissInternal(true);
            }
        }

        void DialogCanceled(object sender, EventArgs e) => OnCancel((IDialogInterface)sender);
        void DialogDismissed(object sender, EventArgs e) => OnDismiss((IDialogInterface)sender);

        void Detach(Dialog dialog)
        {
            dialog.CancelEvent -= DialogCanceled;
            dialog.DismissEvent -= DialogDismissed;
        }

        public override LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState)
        {
            if (ShowsDialog && Dialog == null)
            {
                Dialog = OnCreateDialog(savedInstanceState);
                Dialog.SetCancelable(cancelable);
                Dialog.CancelEvent += DialogCanceled;
                Dialog.DismissEvent += DialogDismissed;
            }
            return base.OnGetLayoutInflater(savedInstanceState);
        }

        internal override void OnViewAttached()
        {
            if (Dialog != null && View != null && View.Parent == null)
            {
                Dialog.SetContentView(View);
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            if (Dialog != null)
            {
                Dialog.Show();
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            Dialog?.Hide();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            if (Dialog != null)
            {
                var dialog = Dialog;
                Dialog = null;
                Detach(dialog);
                if (dialog.IsShowing)
                {
                    dialog.Dismiss();
                }
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            if (!shownByMe && !dismissed)
            {
                dismissed = true;
            }
        }
    }
}
