// Stand-ins for the Windows calls: the user's locale and Windows HTML Help, which here only reports the file
// and topic it would show.
using System;
using System.Globalization;
using System.IO;

namespace ObroVik.AddIns.Common.Windows
{
  public static class WinAPI
  {
    public static uint GetUserDefaultLCID() => (uint)CultureInfo.InstalledUICulture.LCID;
  }
}

namespace ObroVik.AddIns.Common
{
  public static class adxHtmlHelp
  {
    public static void ShowHelp(string helpFile, string topic)
    {
      Console.WriteLine(File.Exists(helpFile) ? "Help: " + helpFile + "::" + topic : "Help file not found: " + helpFile);
    }
  }
}
