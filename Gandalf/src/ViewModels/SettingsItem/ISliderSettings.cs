using System.Threading.Tasks;
using Gandalf.Classes;

namespace Gandalf.ViewModels.SettingsItem
{
    /// <summary>
    /// A setting shown with a slider; WriteSliderValue writes the value and answers whether it succeeded.
    /// </summary>
    public interface ISliderSettings
    {
        StringsIds SliderLeftText { get; }
        StringsIds SliderRightText { get; }
        int SliderMinValue { get; }
        int SliderMaxValue { get; }
        int SliderIncrement { get; }
        int SliderValue { get; set; }
        Task<bool> WriteSliderValue(int value);
    }
}
