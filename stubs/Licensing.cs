// Stand-in for the licensing COM object (AdxSBYThread.SBYThreadClass). It keeps a 30-day trial counted from
// the first use, recorded in the product's registry key. No key is made or taken: the add-in is never
// registered or activated here, and activation always refuses.
using System;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AdxSBYThread
{
  public class SBYThreadClass
  {
    private const int TrialLength = 30;
    private RegistryKey key;
    private DateTime firstUse = DateTime.Today;

    /// <summary>Opens the product's key under HKEY_CURRENT_USER\Software and records the first use.</summary>
    public void Method1(string productKey, string productCode)
    {
      key = Registry.CurrentUser.CreateSubKey(@"Software\" + productKey);
      if (key.GetValue("FirstUse") is string first) firstUse = DateTime.ParseExact(first, "yyyy-MM-dd", CultureInfo.InvariantCulture);
      else key.SetValue("FirstUse", firstUse.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
    }

    /// <summary>Registered.</summary>
    public bool Property3 => false;
    /// <summary>Activated.</summary>
    public bool Property4 => false;
    /// <summary>Trial days left.</summary>
    public int Property7 => Math.Max(0, TrialLength - (int)(DateTime.Today - firstUse).TotalDays);

    /// <summary>Activation: there is no licence server to ask, so it refuses.</summary>
    public void Method2(string productName, string helpFile, string host)
    {
      Console.WriteLine("[" + productName + "] Activation refused: no licence server is available.");
      MessageBox.Show("Activation refused: no licence server is available.", productName, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    /// <summary>Ends the session. The key is flushed, not closed: under Mono, closing one handle of a key
    /// invalidates the add-in's other handles of the same key.</summary>
    public void Method3()
    {
      key?.Flush();
      key = null;
    }
  }
}
