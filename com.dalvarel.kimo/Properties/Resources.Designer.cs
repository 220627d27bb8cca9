namespace com.dalvarel.kimo.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("com.dalvarel.kimo.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string NoTextToConvert
        {
            get { return ResourceManager.GetString("NoTextToConvert", Culture); }
        }

        internal static string ValmerelTitle
        {
            get { return ResourceManager.GetString("ValmerelTitle", Culture); }
        }

        internal static string FileConverted
        {
            get { return ResourceManager.GetString("FileConverted", Culture); }
        }

        internal static string ErrorInKimo
        {
            get { return ResourceManager.GetString("ErrorInKimo", Culture); }
        }

        internal static string AgreeToConvertUnicode
        {
            get { return ResourceManager.GetString("AgreeToConvertUnicode", Culture); }
        }

        internal static string ActivationFileNotFound
        {
            get { return ResourceManager.GetString("ActivationFileNotFound", Culture); }
        }

        internal static string ErrorInRequestFile
        {
            get { return ResourceManager.GetString("ErrorInRequestFile", Culture); }
        }

        internal static string ErrorInResponseFile
        {
            get { return ResourceManager.GetString("ErrorInResponseFile", Culture); }
        }

        internal static System.Drawing.Bitmap imgCheckDoc
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("imgCheckDoc", Culture); }
        }

        internal static System.Drawing.Bitmap imgAbout
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("imgAbout", Culture); }
        }

        internal static System.Drawing.Bitmap imgUtf8
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("imgUtf8", Culture); }
        }

        internal static System.Drawing.Bitmap imgTrans
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("imgTrans", Culture); }
        }
    }
}
