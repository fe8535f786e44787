/*
 * Shows a page of HTML held as encoded text inside StringsIds, with a hidden light header carrying
 * a back button and an optional footer. The constructor only stores its arguments; Prepare passes
 * them to Initialize, which decodes the text, optionally wraps it in a font tag and stores it for
 * CreateItems, so Prepare must run before the page items are built. The static MapURL turns link
 * targets into http or https addresses, first applying a rewrite table loaded from an embedded
 * JSON resource and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using CyveZo.App.Common.Extensions;

namespace Gandalf.ViewModels.Common
{
    public class HtmlPageViewModel : PageViewModelBase
    {
        private const string Rewriteurl = "Resources.rewriteurl.json";
        
        /// <summary>
        /// Stays null until MapURL finds the embedded resource; if the resource is absent it stays
        /// null and the load is tried again on every call.
        /// </summary>
        private static Dictionary<string, string> _urlMapper;
		
		private StringsIds _htmlContent;
		private readonly StringsIds _headerTitle;
        private readonly StringsIds _html64;
        
        private readonly bool _shouldEmbedFontSpecifier;
        private readonly bool _showFooter;

        public HtmlPageViewModel(IMvxNavigationService navigationService, 
            StringsIds headerTitle, 
            StringsIds html64, 
            bool shouldEmbedFontSpecifier = false,
            bool showFooter = false)
        : base(navigationService)
        {
            _headerTitle = headerTitle;
            _html64 = html64;
            _shouldEmbedFontSpecifier = shouldEmbedFontSpecifier;
            _showFooter = showFooter;
        }

        public override void Prepare()
        {
            base.Prepare();
            Initialize(_headerTitle, _html64, _showFooter, _shouldEmbedFontSpecifier);
        }

        public void Initialize(StringsIds headerTitle, 
            StringsIds html64, 
            bool showFooter, 
            bool shouldEmbedFontSpecifier)
        {
            Header = CreateHeader(headerTitle);
            Footer = CreateFooter();
            Footer.ShowView = showFooter;

            // Only the Text of html64 is decoded; its UITestID is carried over into _htmlContent
            // below.
            var htmlString = GenerateHtmlContent(html64.Text);
		    
            if (shouldEmbedFontSpecifier)
            {
                var fontName = Resources.CommonConfig.FontName;
                // For a font named X the result is <font face="X">, then the HTML, then </font>.
                htmlString = "<font face=\"" + fontName + "\">" + htmlString + "</font>";
            }

            _htmlContent = new StringsIds(html64.UITestID, htmlString);
        }

        public static string MapURL(string url)
        {
            //Check if URL needs to be mapped.
            if (_urlMapper == null)
            {
                var resources = typeof(Resources.Strings).GetTypeInfo().Assembly;
                var stream = resources.GetManifestResourceStream(Rewriteurl);

                if (stream != null)
                {
                    var reader = new StreamReader(stream);
                    var json = reader.ReadToEnd();

                    _urlMapper = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                } 
            }

            if (url.StartsWith("file:///", StringComparison.Ordinal))
            {
                // Replace removes every occurrence of the prefix, not only the leading one checked
                // above.
                url = url.Replace("file:///", "");
            }
            
            // The lookup uses the URL after the file prefix is stripped, and a mapped value still
            // goes through the scheme check below.
            if (_urlMapper != null && _urlMapper.TryGetValue(url, out var newURL))
            {
                url = newURL;
            }

            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
            {
                return url;
            }
            
            return "http://" + url;
        }

        /// <summary>
        /// Subclasses may override to supply HTML another way; the base passes the text through the
        /// DecodeFrom64 extension.
        /// </summary>
        protected virtual string GenerateHtmlContent(string html64)
        {
            return html64.DecodeFrom64();
        }

        protected virtual WizardStatusViewModel CreateHeader(StringsIds title)
        {
            var wizardStatusViewModel = WizardStatusViewModelFactory.Create(
                0,
                "progress_1",
                true);

            // The header exists for its back button and title, but its view starts hidden.
            wizardStatusViewModel.ShowView = false;
            wizardStatusViewModel.ColorStyle = ColorStyles.Light;
            wizardStatusViewModel.Title.Text = title;
            wizardStatusViewModel.Title.FontStyle = SharedThemeManager.LightTheme.FontStyles.Title;
            wizardStatusViewModel.AddBackButton(this);
            
            return wizardStatusViewModel;
        }

        protected virtual FooterViewModel CreateFooter()
        {
            return FooterViewModelFactory.CreateFooter(ColorStyles.Light);
        }

        protected override ObservableCollection<PageElementViewModel> Elements => PageElements;

        protected override Task<PageElementViewModel[]> CreateItems()
        {
            // The 10-high divider comes before the HTML element; _htmlContent is null if
            // Initialize has not run.
            return Task.FromResult(new PageElementViewModel[] {
                new DividerPageElementViewModel
                {
                    Height = 10,
                    IndentationLevel = -1,
                    BackgroundColor = RosStylingHelper.MessageBackgroundColor
                },
                HtmlMessagePageElementViewModel.CreateDefaultWithText(null, _htmlContent)
            });
        }
    }
}
