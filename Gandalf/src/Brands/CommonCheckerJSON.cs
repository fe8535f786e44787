namespace Gandalf.Brands
{
    ///<summary>
    ///CommonCheckerJSON created to support the defining of PreDefined values set from the BrandConfig.Json
    /// These values will pass into the App in addition to booleans.
    ///</summary>

    public static class CommonCheckerJSON
    {
        /// <summary>
        /// Null until LoadCommonCheckerJson runs; readers that dereference it without a null check
        /// fail before loading.
        /// </summary>
        public static CommonBrand CommonBrandData {get; set;}
        public static void LoadCommonCheckerJson(CommonBrand json)
        {
            CommonBrandData = json;
        }
    }
}
