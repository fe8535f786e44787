/*
 * Base fragment that inflates a bound layout and, inside a GNBaseActivity, puts a fragment of a
 * given type into the container with a given id, sharing this fragment's view model. Subclasses
 * supply the layout, the container id and the fragment type. The new fragment replaces whatever
 * the container holds and goes on the back stack under the view model's full type name.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Gandalf.Droid.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace Gandalf.Droid.Shared.Fragments;

public abstract class DeepNavigatingViewPagerFragment : MvxFragment
{
    private readonly Type _injectedFragmentType;
    private readonly int _resourceLayoutId;
    private readonly int _resourceId;

    protected DeepNavigatingViewPagerFragment(int resourceLayoutId, int resourceId, Type injectedFragmentType)
    {
        _resourceLayoutId = resourceLayoutId;
        _resourceId = resourceId;
        _injectedFragmentType = injectedFragmentType;
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        base.OnCreateView(inflater, container, savedInstanceState);

        var view = this.BindingInflate(_resourceLayoutId, null);

        // Injection happens only inside a GNBaseActivity and only while the FragmentManager holds
        // no fragment of the injected type.
        if (Activity is GNBaseActivity && IsFragmentAlreadyInjected(_injectedFragmentType))
        {
            InjectFragment(_resourceId, _injectedFragmentType);
        }

        return view;
    }
    
    private bool IsFragmentAlreadyInjected(Type injectedFragmentType)
    {
        // Returns true when the fragment list exists and contains no fragment of the given type; a
        // null list gives false.
        return (FragmentManager.Fragments != null && FragmentManager.Fragments.FirstOrDefault(x => x != null && x.GetType() == injectedFragmentType) == null);
    }

    private void InjectFragment(int resourceId, Type injectedFragmentType)
    {
        var transaction = FragmentManager.BeginTransaction();
        // Creates the fragment from its Java class name and gives it this fragment's ViewModel, so
        // both show the same data.
        var sError = (Instantiate(Activity, Java.Lang.Class.FromType(injectedFragmentType).Name) as MvxFragment);
        sError.ViewModel = ViewModel;
        transaction.Replace(resourceId, sError, ViewModel.GetType().FullName);
        transaction.AddToBackStack(ViewModel.GetType().FullName);
        transaction.Commit();
    }
}
