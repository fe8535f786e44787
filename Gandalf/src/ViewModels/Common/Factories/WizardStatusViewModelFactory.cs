/*
 * Builds wizard status view models by reflection: each of numberOfSteps steps comes from a
 * constructor taking only iconName, then the wizard comes from one taking the step list and
 * showProgressBar. For example, Create(3) yields three WizardStepViewModel instances sharing
 * "progress_1", with progress shown; zero or a negative count gives an empty list.
 */
namespace Gandalf.ViewModels.Common.Factories;

using System;
using System.Collections.Generic;

public static class WizardStatusViewModelFactory
{
    public static WizardStatusViewModel Create(int numberOfSteps, string iconName = "progress_1", bool showProgressBar = true)
    {
        return Create<WizardStatusViewModel, WizardStepViewModel>(numberOfSteps, iconName, showProgressBar);
    }
    
    public static Consent.ConsentHeaderWizardViewModel CreateConsent(int numberOfSteps, string iconName = "icon_dot_outlined_box_xs", bool showProgressBar = true)
    {
        return Create<Consent.ConsentHeaderWizardViewModel, Consent.ConsentWizardStepViewModel>(numberOfSteps, iconName, showProgressBar);
    }

    public static TWizardType Create<TWizardType, TStepDefinition>(int numberOfSteps, string iconName, bool showProgressBar = true) where TWizardType: WizardStatusViewModel where TStepDefinition: WizardStepViewModel
    {
        var list = new List<WizardStepViewModel>();
        for (int i = 0; i < numberOfSteps; i++)
        {
            list.Add((TStepDefinition)Activator.CreateInstance(typeof(TStepDefinition), iconName));
        }
        // Types without matching constructors fail only at run time, when Activator throws.
        return (TWizardType)Activator.CreateInstance(typeof(TWizardType), list, showProgressBar);
    }
}
