/*
 * Plain data pair of an image name and a spacing width, with no change notification.
 */
namespace Gandalf.ViewModels.Welcome
{
    public class SoundbarElementViewModel
    {
      public string ImageName { get; set; }
      public float SpaceWidth { get; set; }
 }
}
