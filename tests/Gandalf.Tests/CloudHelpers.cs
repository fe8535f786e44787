using System;
using System.Linq;
using System.Threading.Tasks;
using CloudStandIn;
using CyveZo.App.Cloud;
using CyveZo.App.Cloud.Web;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>
    /// The cloud stand-in as the hearing care professional's side sees it, the app's cloud
    /// manager, and the user's consent to the remote services.
    /// </summary>
    internal static class Cloud
    {
        public static CloudBackend Backend => CloudBackend.Connect(CloudEndpoint.Resolve(null));

        public static ICloudManager Manager => Mvx.IoCProvider.Resolve<ICloudManager>();

        /// <summary>The answer of an app task, awaited while the main loop runs (its awaits resume there).</summary>
        public static T Await<T>(Task<T> task)
        {
            Assert.True(RunningApp.PumpUntil(() => task.IsCompleted));
            return task.GetAwaiter().GetResult();
        }

        public static void Await(Task task) => Await(task.ContinueWith(t => { t.GetAwaiter().GetResult(); return true; }));

        /// <summary>
        /// The consent document the professional published (the first time it is asked for): the
        /// mandatory terms and the remote services.
        /// </summary>
        public static ConsentDocumentRecord ConsentDocument()
        {
            var held = Backend.GetConsentDocument("remote-services", 1);
            if (held != null)
            {
                return held;
            }

            var document = new ConsentDocumentRecord
            {
                DocumentId = "remote-services", Version = 1, Title = "Remote services", BodyHtml = "<p>Your hearing care professional can help you from afar.</p>",
                Checkboxes =
                {
                    new ConsentCheckboxRecord { Id = "terms", Title = "Terms", ContentHtml = "<p>Terms</p>", Type = "Mandatory", IsRequired = true },
                    new ConsentCheckboxRecord { Id = "services", Title = "Services", ContentHtml = "<p>Remote services</p>", Type = "Services" },
                    new ConsentCheckboxRecord { Id = "analytics", Title = "Analytics", ContentHtml = "<p>Usage data</p>", Type = "Analytics" },
                },
            };
            Backend.PublishConsentDocument(document);
            return document;
        }
    }
}
