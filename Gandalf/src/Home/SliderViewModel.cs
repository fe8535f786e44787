/*
 * Bindable state for a single slider: its value, default markers, enabled and adjustable flags,
 * colours, and the commands raised while sliding and on release. Every setter raises
 * PropertyChanged only when the new value differs from the stored one. Floats count as equal when
 * they differ by no more than float.Epsilon, which in practice is an exact comparison, and arrays
 * and colours are compared with !=. ForceSetValue is the only way to notify without a change.
 */
using Gandalf.Audio;
using Gandalf.ViewModels;
using MvvmCross.Commands;

namespace Gandalf.Home;

public class SliderViewModel : GNViewModel
{
    private float value;
    private bool enabled = true;
    private bool adjustable = true;
    /// <summary>
    /// Starts at -1 until a default is assigned.
    /// </summary>
    private float defaultValue = -1;
    private float[] defaultValues;

    private PelnoDor backgroundColor; 
    private PelnoDor backgroundEndColor;
    private PelnoDor thumbColor;
    private PelnoDor highlightedColor;
    private PelnoDor disabledColor;
    private PelnoDor strokeColor;
    private PelnoDor shadowColor;
    
    public float Value
    {
        get => value;
        set
        {
            // Assigning the current value again raises no notification, so bindings are not
            // refreshed.
            if (Math.Abs(this.value - value) > float.Epsilon)
            {
                this.value = value;
                RaisePropertyChanged("Value");
            }
        }
    }

    /// <summary>
    /// Stores the value and always notifies, so bound views re-read Value even when it has not
    /// changed.
    /// </summary>
    public void ForceSetValue(float value)
    {
        this.value = value;
        RaisePropertyChanged(() => Value);
    }

    public float DefaultValue
    {
        get => defaultValue;
        set
        {
            if (Math.Abs(defaultValue - value) > float.Epsilon)
            {
                defaultValue = value;
                RaisePropertyChanged("DefaultValue");
            }
        }
    }

    public float[] DefaultValues
    {
        get => defaultValues;
        set
        {
            // Compares array references, so changing elements inside the same array and assigning
            // it again raises nothing.
            if (defaultValues != value)
            {
                defaultValues = value;
                RaisePropertyChanged("DefaultValues");
            }
        }
    }
    
    public bool Enabled
    {
        get => enabled;
        set
        {
            if (enabled != value)
            {
                enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }
    }

    public bool Adjustable
    {
        get => adjustable;
        set
        {
            if (adjustable != value)
            {
                adjustable = value;

                RaisePropertyChanged("Adjustable");
            }
        }
    }

    public PelnoDor ShadowColor
    {
        get => shadowColor;
        set
        {
            if (shadowColor != value)
            {
                shadowColor = value;
                RaisePropertyChanged("ShadowColor");
            }
        }
    }

    public PelnoDor BackgroundColor
    {
        get => backgroundColor;
        set
        {
            if (backgroundColor != value)
            {
                backgroundColor = value;
                RaisePropertyChanged("BackgroundColor");
            }
        }
    }

    public PelnoDor BackgroundEndColor
    {
        // While the end colour is still default, the getter returns the start colour. An unset
        // gradient therefore renders as a solid background.
        get => backgroundEndColor == default(PelnoDor) 
            ? backgroundColor 
            : backgroundEndColor;
        set
        {
            // The check is made on the stored field rather than the getter. Assigning the
            // background colour while the field is default still stores it and notifies.
            if (backgroundEndColor != value)
            {
                backgroundEndColor = value;
                RaisePropertyChanged("BackgroundEndColor");
            }
        }
    }

    public PelnoDor ThumbColor
    {
        get => thumbColor;
        set
        {
            if (thumbColor != value)
            {
                thumbColor = value;
                RaisePropertyChanged("ThumbColor");
            }
        }
    }

    public PelnoDor HighlightedColor
    {
        get => highlightedColor;
        set
        {
            if (highlightedColor != value)
            {
                highlightedColor = value;
                RaisePropertyChanged("HighlightedColor");
            }
        }
    }

    public PelnoDor StrokeColor
    {
        get => strokeColor;
        set
        {
            if (strokeColor != value)
            {
                strokeColor = value;
                RaisePropertyChanged("StrokeColor");
            }
        }
    }

    public PelnoDor DisabledColor
    {
        get => disabledColor;
        set
        {
            if (disabledColor != value)
            {
                disabledColor = value;
                RaisePropertyChanged("DisabledColor");
            }
        }
    }

    /// <summary>
    /// Assigned by the owner and not invoked in this class; the view invokes them during a drag and
    /// on release.
    /// </summary>
    public MvxCommand<float> SlideChanging { get; set; }
    public MvxCommand<float> SlideChanged { get; set; }
}
