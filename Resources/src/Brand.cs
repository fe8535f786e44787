namespace Resources {
    /// <summary>
    ///   The brand's settings, read by key from the Brand table (Brand.resx): the home card look and the
    ///   program list (icons and names per environment id).
    /// </summary>
    public class Brand {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Brand() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Resources.Brand", typeof(Brand).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static string CardBackgroundImageAlpha => ResourceManager.GetString("CardBackgroundImageAlpha");
        
        public static string programicons => ResourceManager.GetString("programicons");
        
        public static string nudgefunctionalinfo => ResourceManager.GetString("nudgefunctionalinfo");
        
        public static string nudgemotivationalinfo => ResourceManager.GetString("nudgemotivationalinfo");
    }
}
