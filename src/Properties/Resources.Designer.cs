namespace VelvoDor.Properties
{
    /// <summary>Strongly typed access to Resources.resx.</summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("VelvoDor.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>The HTML template of the report.</summary>
        internal static string htmlpdf
        {
            get { return ResourceManager.GetString("htmlpdf"); }
        }
    }
}
