/*
 * Decides what the What's New screen shows. It reads the repository data and, on a fresh install
 * where showing is not forced, records the current app version. It keeps only items whose minimum
 * OS version the platform supports. It hides the screen when no item remains or when a saved
 * version already contains the current version string. Forcing only takes effect when the screen
 * would be shown anyway.
 */
using System;
using System.Linq;
using Gandalf.Classes;
using Gandalf.Features.WhatsNew.Data;

namespace Gandalf
{
	public class GetWhatsNewUseCase : IGetWhatsNewUseCase
	{
		private readonly IWhatsNewRepository _whatsNewRepository;
		private readonly IAppInfo _appInfo;

		public GetWhatsNewUseCase(IWhatsNewRepository whatsNewRepository, IAppInfo appInfo)
		{
			_whatsNewRepository = whatsNewRepository;
			_appInfo = appInfo;
		}

		public WhatsNewModel Execute()
		{
			var whatsNewData = _whatsNewRepository.Get();

			DoNotShowWhatsNewForFreshInstall(whatsNewData);

			return MapToDomainModel(whatsNewData); 
		}

		private void DoNotShowWhatsNewForFreshInstall(WhatsNewData whatsNewData)
		{
			if (whatsNewData.ForceWhatsNew)
			{
				return;
			}

			// Having no saved versions marks a fresh install; storing the current version now
			// makes later runs treat this version as already seen.
			if (whatsNewData.SavedVersions == null || whatsNewData.SavedVersions.Count == 0)
			{
				_whatsNewRepository.AddWhatsNewVersion(_appInfo.AppVersion);
			}
		}

		private WhatsNewModel MapToDomainModel(WhatsNewData dbWhatsNew)
		{
			var whatsNewItemModelList = dbWhatsNew.WhatsNewItems
				.Where(FilterWhatsNewList)
				.Select(MapToModel)
				.ToArray();
			var showWhatsNewScreen = ShowWhatsNew(dbWhatsNew.SavedVersions, whatsNewItemModelList);

			return new WhatsNewModel(){
				ForceWhatsNew = dbWhatsNew.ForceWhatsNew && showWhatsNewScreen,
				ShowWhatsNew = showWhatsNewScreen,
				WhatsNewItems = whatsNewItemModelList
			};
		}

		private bool ShowWhatsNew(System.Collections.Generic.List<string> savedVersions, WhatsNewItemModel[] whatsNewItemModelList) {
			if (whatsNewItemModelList.Length == 0) {
				return false;
			}

			// This is a substring match: if the app version string is "3.2" and "3.2.1" is saved,
			// the screen is hidden.
			if (savedVersions != null && savedVersions.FirstOrDefault(x => x.Contains(_appInfo.AppVersion.ToString())) != null) {
				return false;
			}

			return true;
		}

		private bool FilterWhatsNewList(WhatsNewItemData whatsNewItemData) 
		{
			var minimumOSVersion = VersionNumberExtensions.ToVersionNumbers(whatsNewItemData.MinimumOSVersionSupport);
			// An empty parse result keeps the item; otherwise the first two parsed numbers are
			// checked against the platform.
			if (minimumOSVersion.Length != 0 &&
				!_appInfo.IsPlatformVersionSupported(minimumOSVersion[0], minimumOSVersion[1]))
			{
				return false;
			}
			return true;
		}

		private WhatsNewItemModel MapToModel(WhatsNewItemData whatsNewItemData)
		{
			return new WhatsNewItemModel() {
				HeaderResourceKey = whatsNewItemData.HeaderResource,
				BodyResourceKey = whatsNewItemData.BodyResource,
				Image = whatsNewItemData.Image,
				Movie = whatsNewItemData.Movie
			};
		}
	}
}
