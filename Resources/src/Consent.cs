namespace Resources {
    /// <summary>
    ///   The consent data, read by key from the Consent table (Consent.resx): the consent document
    ///   (a ConsentInfo as JSON) the app shows in demo mode.
    /// </summary>
    public class Consent {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Consent() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Resources.Consent", typeof(Consent).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static string consentinfo => ResourceManager.GetString("consentinfo");
    }
}
