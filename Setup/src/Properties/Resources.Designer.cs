namespace Setup.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Setup.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// 安装包：VelmeZa3.0.zip
        /// </summary>
        internal static byte[] SC
        {
            get { return (byte[])ResourceManager.GetObject("SC", resourceCulture); }
        }
    }
}
