/*
 * Maps a program environment id and an icon size to the matching icon resource name from the
 * program manager's program list.
 */
namespace Gandalf.Utils
{
    using System.Linq;

    using Gandalf.Classes;
    using Gandalf.Managers;
    using Gandalf.ViewModels;

    using MvvmCross;

    public static class ImageResourceFactory
    {
        public static string ImageFromEnvironmentID(uint envId, IconSize? size)
        {
            var iList = Mvx.IoCProvider.GetSingleton<IProgramManager>().GetProgramInfoList;
            // If several entries share the id, the first one wins.
            var environment = iList.FirstOrDefault(s => s.EnvironmentId == envId);

            // An unknown id gives an empty string, as does a null or unlisted size in the switch
            // below.
            if (environment == null)
            {
                return string.Empty;
            }

            switch (size)
            {
                case IconSize.Icon: return environment.Icon;
                case IconSize.IconBackground: return environment.IconBackground;
                case IconSize.IconDisabled: return environment.IconDisabled;
                case IconSize.IconLarge: return environment.IconLarge;
                case IconSize.IconLargeSelected: return environment.IconLargeSelected;
                case IconSize.IconMuted: return environment.IconMuted;
                case IconSize.IconSelected: return environment.IconSelected;
                case IconSize.IconSmall: return environment.IconSmall;
                case IconSize.IconVerySmall: return environment.IconVerySmall;
                case IconSize.IconExtraSmall: return environment.IconExtraSmall;
                default: return string.Empty;
            }
        }
    }
}
