/*
 * Builds a page element that stacks a header label on a coloured band, a bold first instruction,
 * an icon and a second bold instruction, and exposes each piece as a property that raises change
 * notifications. The static factory fills the backing fields directly inside an object
 * initializer, so no property-change notifications fire while the instance is being built.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf.ROS.Common;

public class BillboardViewModel : PageElementViewModel
{
    private LabelViewModel headerLabel;
    public LabelViewModel HeaderLabel
    {
        get { return headerLabel; }
        set { SetProperty(ref headerLabel, value); }
    }

    private PelnoDor headerBackgroundColor;
    public PelnoDor HeaderBackgroundColor
    {
        get { return headerBackgroundColor; }
        set { SetProperty(ref headerBackgroundColor, value); }
    }

    private LabelViewModel instructionLabel1;
    public LabelViewModel InstructionLabel1
    {
        get { return instructionLabel1; }
        set { SetProperty(ref instructionLabel1, value); }
    }

    private IconViewModel image;
    public IconViewModel Image
    {
        get { return image; }
        set { SetProperty(ref image, value); }
    }

    private LabelViewModel instructionLabel2;
    public LabelViewModel InstructionLabel2
    {
        get { return instructionLabel2; }
        set { SetProperty(ref instructionLabel2, value); }
    }

    /// <summary>
    /// All texts arrive as localized string ids. imageName is used both to load the icon and as its
    /// UITestID, so UI tests find the image by the same name. Both instruction labels get 1.2-line
    /// spacing.
    /// </summary>
    public static BillboardViewModel CreateDefault(StringsIds headerText, StringsIds instruction1, string imageName, StringsIds instruction2)
    {
        return new BillboardViewModel
        {
            headerLabel = RosStylingHelper.CreateHeaderLabel(headerText),
            headerBackgroundColor = RosStylingHelper.MessageHeaderBackgroundColor,
            instructionLabel1 = RosStylingHelper.CreateCenteredMessageLabel(instruction1)
                .Weighted("Bold")
                .Spaced(1.2f, LineSpaceUnit.Lines),
            image = new IconViewModel { NormalColor = PelnoDor.Empty, IconName = imageName, UITestID = imageName },
            instructionLabel2 = RosStylingHelper.CreateCenteredMessageLabel(instruction2)
                .Bolded()
                .Spaced(1.2f, LineSpaceUnit.Lines)
        };
    }
}
