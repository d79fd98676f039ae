namespace TELVAREN.IntelliSpace.Res
{
    /// <summary>
    /// Paths of the images and icons shipped in TELVAREN.WPF.Controls
    /// </summary>
    public static class ResHelper
    {
        /// <summary>
        /// Component pack paths into this assembly. For example, "logo.png" gives
        /// "/TELVAREN.WPF.Controls;component/Images/logo.png".
        /// </summary>
        public static string GetImagePath(string name)
        {
            return "/TELVAREN.WPF.Controls;component/Images/" + name;
        }

        public static string GetKIconPath(string name)
        {
            return "/TELVAREN.WPF.Controls;component/Icons/" + name;
        }
    }
}
