// Stands in for AutoCAD's managed API (Autodesk.Windows): whether the ribbon exists, and its event.
using System;

namespace Autodesk.Windows
{
    public class RibbonItemEventArgs : EventArgs
    {
    }

    public static class ComponentManager
    {
        /// <summary>Null until the ribbon exists.</summary>
        public static object Ribbon { get; set; }

        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;

        /// <summary>Called by the host: the ribbon exists from now on, and an item of it is initialized.</summary>
        public static void ShowRibbon()
        {
            if (Ribbon == null)
            {
                Ribbon = new object();
            }
            ItemInitialized?.Invoke(null, new RibbonItemEventArgs());
        }
    }
}
