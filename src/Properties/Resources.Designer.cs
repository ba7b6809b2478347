using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;

namespace TrifoliumTimer.Properties {
  internal class Resources {
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal static ResourceManager ResourceManager {
      get {
        if (resourceMan == null)
          resourceMan = new ResourceManager("TrifoliumTimer.Properties.Resources", typeof(Resources).Assembly);
        return resourceMan;
      }
    }

    internal static CultureInfo Culture {
      get { return resourceCulture; }
      set { resourceCulture = value; }
    }

    internal static Bitmap start {
      get { return (Bitmap)ResourceManager.GetObject("start", resourceCulture); }
    }

    internal static Bitmap pause {
      get { return (Bitmap)ResourceManager.GetObject("pause", resourceCulture); }
    }

    internal static Bitmap stop {
      get { return (Bitmap)ResourceManager.GetObject("stop", resourceCulture); }
    }

    internal static Bitmap reset {
      get { return (Bitmap)ResourceManager.GetObject("reset", resourceCulture); }
    }

    internal static Bitmap save {
      get { return (Bitmap)ResourceManager.GetObject("save", resourceCulture); }
    }

    internal static Bitmap info {
      get { return (Bitmap)ResourceManager.GetObject("info", resourceCulture); }
    }

    internal static Bitmap sound {
      get { return (Bitmap)ResourceManager.GetObject("sound", resourceCulture); }
    }

    internal static Bitmap mute {
      get { return (Bitmap)ResourceManager.GetObject("mute", resourceCulture); }
    }

    internal static UnmanagedMemoryStream alarm {
      get { return ResourceManager.GetStream("alarm", resourceCulture); }
    }
  }
}
