using System.Drawing;

namespace TasktrayMiddlewareCartaoCidadao.Properties
{
    // The program's resources: the tray icon, embedded from Properties\AppIcon.ico.
    internal static class Resources
    {
        internal static Icon AppIcon
        {
            get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("TasktrayMiddlewareCartaoCidadao.Properties.AppIcon.ico")); }
        }
    }
}
