// Stand-in for AndroidX: androidx.fragment.app.FragmentTransaction (add/replace/remove/hide/show, run on commit).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    [Register("androidx/fragment/app/FragmentTransaction")]
    public class FragmentTransaction : Java.Lang.Object
    {
        internal enum OpKind { Add, Remove, Hide, Show, Detach, Attach, Replace }

        internal sealed class Op
        {
            public OpKind Kind;
            public Fragment Fragment;
            public int ContainerId;
            public string Tag;
            public ViewGroup Container;
        }

        readonly FragmentManager manager;
        readonly List<Op> ops = new List<Op>();
        readonly Action action;
        bool committed;
        bool addToBackStack;
        string backStackName;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }
        internal FragmentTransaction(FragmentManager manager, Action action) { this.manager = manager; this.action = action; }

        public int EnterAnim { get; private set; }
        public int ExitAnim { get; private set; }
        public int PopEnterAnim { get; private set; }
        public int PopExitAnim { get; private set; }
        public bool IsEmpty => ops.Count == 0;

        FragmentTransaction AddOp(OpKind kind, Fragment fragment, int containerId = 0, string tag = null)
        {
            if (fragment == null)
            {
                throw new Java.Lang.IllegalArgumentException("Cannot " + kind + " a null fragment");
            }
            ops.Add(new Op { Kind = kind, Fragment = fragment, ContainerId = containerId, Tag = tag });
            return this;
        }

        public FragmentTransaction Add(Fragment fragment, string tag) => AddOp(OpKind.Add, fragment, 0, tag);
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => AddOp(OpKind.Add, fragment, containerViewId);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => AddOp(OpKind.Add, fragment, containerViewId, tag);
        /// <summary>
        /// Unlike AndroidX, which throws IllegalArgumentException when replace is given container
        /// view ID 0, this stub accepts 0 and queues the operation.
        /// </summary>
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => AddOp(OpKind.Replace, fragment, containerViewId);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => AddOp(OpKind.Replace, fragment, containerViewId, tag);
        internal FragmentTransaction Add(ViewGroup container, Fragment fragment, string tag)
        {
            AddOp(OpKind.Add, fragment, container.Id, tag);
            ops[ops.Count - 1].Container = container;
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment) => AddOp(OpKind.Remove, fragment);
        public FragmentTransaction Hide(Fragment fragment) => AddOp(OpKind.Hide, fragment);
        public FragmentTransaction Show(Fragment fragment) => AddOp(OpKind.Show, fragment);
        public FragmentTransaction Detach(Fragment fragment) => AddOp(OpKind.Detach, fragment);
        public FragmentTransaction Attach(Fragment fragment) => AddOp(OpKind.Attach, fragment);

        public FragmentTransaction SetCustomAnimations(int enter, int exit) => SetCustomAnimations(enter, exit, 0, 0);

        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit)
        {
            EnterAnim = enter;
            ExitAnim = exit;
            PopEnterAnim = popEnter;
            PopExitAnim = popExit;
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            addToBackStack = true;
            backStackName = name;
            return this;
        }

        /// <summary>Schedules the transaction on the main loop; returns its back stack id, or -1.</summary>
        public virtual int Commit()
        {
            MarkCommitted();
            manager.Enqueue(this);
            // In AndroidX, a transaction added to the back stack returns its entry's non-negative
            // identifier. This stub returns a fixed -2 instead, so callers get no usable back
            // stack ID.
            return addToBackStack ? -2 : -1;
        }

        public virtual int CommitAllowingStateLoss() => Commit();

        public virtual void CommitNow()
        {
            MarkCommitted();
            if (addToBackStack)
            {
                throw new Java.Lang.IllegalStateException("This transaction is already being added to the back stack");
            }
            Run();
        }

        public virtual void CommitNowAllowingStateLoss() => CommitNow();

        void MarkCommitted()
        {
            if (committed)
            {
                throw new Java.Lang.IllegalStateException("commit already called");
            }
            committed = true;
        }

        /// <summary>Applies the operations in order, then records them on the back stack when asked.</summary>
        internal void Run()
        {
            if (action != null)
            {
                action();
                return;
            }
            var record = addToBackStack ? new BackStackRecord { Name = backStackName, Manager = manager } : null;
            foreach (var op in ops)
            {
                switch (op.Kind)
                {
                    case OpKind.Add:
                        Place(op.Fragment, op.ContainerId, op.Tag, op.Container);
                        record?.Ops.Add(new Op { Kind = OpKind.Add, Fragment = op.Fragment, ContainerId = op.ContainerId });
                        break;
                    case OpKind.Replace:
                        foreach (var old in manager.FragmentsIn(op.ContainerId))
                        {
                            if (old == op.Fragment)
                            {
                                continue;
                            }
                            manager.RemoveFragment(old, record != null);
                            record?.Ops.Add(new Op { Kind = OpKind.Remove, Fragment = old, ContainerId = op.ContainerId });
                        }
                        if (!manager.IsAdded(op.Fragment))
                        {
                            Place(op.Fragment, op.ContainerId, op.Tag);
                            record?.Ops.Add(new Op { Kind = OpKind.Add, Fragment = op.Fragment, ContainerId = op.ContainerId });
                        }
                        break;
                    case OpKind.Remove:
                        record?.Ops.Add(new Op { Kind = OpKind.Remove, Fragment = op.Fragment, ContainerId = op.Fragment.ContainerId });
                        manager.RemoveFragment(op.Fragment, record != null);
                        break;
                    case OpKind.Hide:
                        manager.ShowFragment(op.Fragment, false);
                        record?.Ops.Add(op);
                        break;
                    case OpKind.Show:
                        manager.ShowFragment(op.Fragment, true);
                        record?.Ops.Add(op);
                        break;
                    case OpKind.Detach:
                        manager.DetachFragment(op.Fragment);
                        record?.Ops.Add(op);
                        break;
                    case OpKind.Attach:
                        manager.AttachFragment(op.Fragment);
                        record?.Ops.Add(op);
                        break;
                }
            }
            if (record != null)
            {
                manager.AddToBackStack(record);
            }
        }

        void Place(Fragment fragment, int containerId, string tag, ViewGroup container = null)
        {
            if (container != null)
            {
                fragment.ContainerView = container;
            }
            if (tag != null)
            {
                // In AndroidX, add and replace check the tag and container when they are called.
                // This stub checks the tag only once the transaction runs, and it accepts a new
                // container ID for a fragment that already has one, which AndroidX rejects.
                if (fragment.Tag != null && fragment.Tag != tag)
                {
                    throw new Java.Lang.IllegalStateException("Can't change tag of fragment " + fragment + ": was " + fragment.Tag + " now " + tag);
                }
                fragment.Tag = tag;
            }
            if (containerId != 0)
            {
                fragment.ContainerId = containerId;
                fragment.Id = containerId;
            }
            manager.AddFragment(fragment);
        }
    }
}
