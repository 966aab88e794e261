/*
 * Runs the example host under mono as a child process in a fresh temporary home, feeds it the
 * user's typed actions through standard input, and checks the text it prints. Each test gets its
 * own home, which the constructor registers the add-in into and Dispose deletes, so registry state
 * such as first start, trial dates and saved pane choices never leaks between tests. Run is the
 * single entry point; FirstUse seeds the trial date before a run, Pane wraps Run with the usual
 * opening and closing actions, and Count tallies printed lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Runs the example host, as the README starts it, with the user's typed actions, each test in a home (and so
/// a registry) of its own. The sample workbook is example/sample.txt.
/// </summary>
public class AddinTests : IDisposable
{
  /// <summary>
  /// Typed answer that dismisses the About box, which a first start in a fresh home shows.
  /// </summary>
  const string About = "OK";
  /// <summary>
  /// Working directory of the host, and where the tests look for help.chm and the error log.
  /// </summary>
  static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
  /// <summary>
  /// A new Guid per instance gives each test its own home, and with it its own registry under
  /// .mono/registry.
  /// </summary>
  readonly string home = Path.Combine(Path.GetTempPath(), "xlssc-" + Guid.NewGuid());

  public AddinTests()
  {
    Directory.CreateDirectory(home);
    // Every test begins with the add-in registered, so a test that needs it gone must unregister
    // it itself.
    Run("register");
  }

  /// <summary>
  /// Deleting recursively removes the registry written under this home along with everything else.
  /// </summary>
  public void Dispose() { Directory.Delete(home, true); }

  /// <summary>
  /// Starts the host with the given arguments, types each input followed by a newline, and returns
  /// everything the host printed.
  /// </summary>
  string Run(string args, params string[] input)
  {
    var start = new ProcessStartInfo("mono", "Example.exe " + args)
    {
      WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
    };
    // Mono keeps its registry under HOME, as FirstUse's path shows, so this redirects all registry
    // reads and writes to the per-test directory.
    start.EnvironmentVariables["HOME"] = home;
    using (Process process = Process.Start(start))
    {
      process.StandardInput.Write(string.Join("\n", input) + "\n");
      // Closing standard input marks the end of the typed actions, so the host can run out of
      // input and exit.
      process.StandardInput.Close();
      // Reading all output before waiting keeps a full output pipe from blocking the host, which
      // would block the wait as well.
      string output = process.StandardOutput.ReadToEnd();
      // A host that has not exited after 60 seconds fails the test instead of hanging it.
      Assert.True(process.WaitForExit(60000));
      return output;
    }
  }

  /// <summary>The licence stand-in's first use, as many days ago as given.</summary>
  void FirstUse(int daysAgo)
  {
    // Registry key of the add-in under this test's home, in the file layout mono's registry uses.
    string key = Path.Combine(home, ".mono/registry/CurrentUser/software/obrovik/select special cells for excel");
    Directory.CreateDirectory(key);
    // The trial length is 30 days, as the fresh About text shows, so FirstUse(20) leaves 10 days
    // and FirstUse(26) leaves 4.
    File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"FirstUse\" type=\"string\">"
      + DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd") + "</value></values>");
  }

  /// <summary>Opens the pane on the sample workbook, does the actions, prints the pane, and gives what was printed.
  /// "select A1" makes the used range the scope again after a selection of several cells.</summary>
  string Pane(params string[] actions) =>
    Run("sample.txt", new[] { About, "ribbon" }.Concat(actions).Concat(new[] { "pane" }).ToArray());

  /// <summary>
  /// Splitting on part yields one more piece than there are non-overlapping occurrences, for
  /// example "a: disabled b: disabled" gives 3 pieces and so 2.
  /// </summary>
  static int Count(string text, string part) => text.Split(new[] { part }, StringSplitOptions.None).Length - 1;

  [Fact]
  public void RegisterLoadsTheAddinAndUnregisterRemovesIt()
  {
    // The first start shows the About box, so About answers it.
    Assert.Contains("Add-ins loaded: 1", Run("sample.txt", About));
    Assert.Contains("Unregistered", Run("unregister"));
    // With the add-in unregistered, the ribbon press finds no button to press.
    string output = Run("sample.txt", "ribbon");
    Assert.Contains("Add-ins loaded: 0", output);
    Assert.Contains("No add-in button there", output);
  }

  [Fact]
  public void FirstStartShowsTheAboutBoxThenTheHelpOnce()
  {
    string first = Run("sample.txt", About);
    Assert.Contains("Dialog About", first);
    Assert.True(first.IndexOf("Dialog About") < first.IndexOf("Help: " + Path.Combine(Dir, "help.chm") + "::/first-start.html"));
    // No About input is typed, because the first start is already recorded in this home's
    // registry.
    string second = Run("sample.txt");
    Assert.DoesNotContain("Dialog About", second);
    Assert.DoesNotContain("Help:", second);
    // Deleting the key clears that record, so the About box comes back on the next run.
    Directory.Delete(Path.Combine(home, ".mono/registry/CurrentUser/software/obrovik/select special cells for microsoft excel"), true);
    Assert.Contains("Dialog About", Run("sample.txt", About));
  }

  [Fact]
  public void UnsupportedExcelVersionWarnsAndLeavesTheButtonsDisabled()
  {
    // The second argument sets the host version; "OK" answers the version warning, and all three
    // buttons report disabled.
    string output = Run("sample.txt 9.0", "OK", "ribbon", "toolbar", "menu");
    Assert.Contains("does not support your Microsoft Office version", output);
    Assert.Equal(3, Count(output, ": disabled"));
    Assert.DoesNotContain("Dialog About", output);
  }

  [Fact]
  public void SkinFollowsTheExcelVersionAndTheColourScheme()
  {
    // With no version argument, the Black scheme still gives the Metro skin, while version 14.0
    // follows the scheme.
    Assert.Contains("skin Ixnenex_MetroXL", Run("sample.txt", About, "ribbon", "scheme Black", "pane"));
    string output = Run("sample.txt 14.0", "ribbon", "pane", "scheme Black", "pane");
    Assert.Contains("skin Ixnenex_Blue1", output);
    Assert.Contains("skin Ixnenex_Black1", output);
  }

  [Fact]
  public void TrialPromptAtStartupWithFifteenDaysLeftOnlyOnce()
  {
    FirstUse(20);
    // The startup prompt is answered with Continue, and the later ribbon press opens the pane
    // without asking again.
    string output = Run("sample.txt", About, "Continue", "ribbon");
    Assert.Equal(1, Count(output, "Your trial period ends in 10 days."));
    Assert.Contains("Task pane shown", output);
  }

  [Fact]
  public void EachButtonOpensThePaneAndASecondPressHidesIt()
  {
    // Pressing each button twice shows the pane and then hides it, three times over, ending
    // hidden.
    string output = Run("sample.txt", About, "ribbon", "ribbon", "toolbar", "toolbar", "menu", "menu");
    Assert.Equal(3, Count(output, "Task pane shown"));
    Assert.Equal(3, Count(output, "Task pane hidden"));
    Assert.True(output.LastIndexOf("Task pane shown") < output.LastIndexOf("Task pane hidden"));
  }

  [Fact]
  public void TrialPromptWithFiveDaysLeftComesFirstAndOnlyContinueOpensThePane()
  {
    FirstUse(26);
    // Close and Register Now both leave the pane closed, and the register attempt is refused; only
    // the final Continue after the menu press opens it.
    string output = Run("sample.txt", About, "Close", "ribbon", "Register Now", "OK", "Close", "menu", "Continue");
    Assert.Contains("Licence: trial, 4 days left", output);
    Assert.Equal(4, Count(output, "Your trial period ends in 4 days. | Continue | Register Now | Close"));
    Assert.Contains("Activation refused", output);
    Assert.Equal(1, Count(output, "Task pane shown"));
    // The echoed "> Continue" has to come before the pane is shown, so the pane waits for that
    // answer.
    Assert.True(output.IndexOf("> Continue") < output.IndexOf("Task pane shown"));
  }

  [Fact]
  public void AboutBoxAndRegisterLinkOfThePane()
  {
    // Both pane links are followed by OK, which answers the dialog each one ends in.
    string output = Run("sample.txt", About, "ribbon", "click lnkAbout", "OK", "click lnkRegister", "OK");
    Assert.Equal(2, Count(output, "Dialog About PridaTix Select Special Cells for Microsoft Excel: PridaTix Select Special Cells for Microsoft Excel | Version 1.0.0.0 | Licence: trial, 30 days left | Visit the product site | Purchase | Mail to support | OK"));
    Assert.Contains("Activation refused", output);
  }

  [Fact]
  public void ChartSheetMinimisedWindowAndLastWorkbookDisableTheButtons()
  {
    // Sales takes the chart-sheet case; the ribbon there, the toolbar while minimised, and the
    // ribbon after closing are the three disabled presses, and only the menu press after restoring
    // opens the pane.
    string output = Run("sample.txt", About, "sheet Sales", "ribbon", "sheet Data", "minimize", "toolbar", "restore", "menu", "close", "ribbon");
    Assert.Equal(3, Count(output, ": disabled"));
    Assert.Contains("Task pane shown", output);
  }

  [Fact]
  public void HandlerErrorsAreLoggedAndTheLogIsSavedAtShutdown()
  {
    string log = Path.Combine(Dir, "adxlog.txt");
    // Deleting the log first makes the read below see only what this run wrote.
    File.Delete(log);
    // With /automation, the handler error is expected only in the log and never in the printed
    // output.
    string output = Run("sample.txt /automation", "ribbon");
    Assert.DoesNotContain("Add-in error", output);
    Assert.Contains("OnAddinModuleOnError: Object reference not set", File.ReadAllText(log));
  }

  [Fact]
  public void SelectByType()
  {
    // Each "select A1" after a selection of several cells resets the scope to the used range;
    // Objects is selected twice, and 14 status bar lines are expected.
    string output = Pane("set cbTypes Comments", "click btnSelect", "set cbTypes Constants", "set chkNumbers off", "set chkLogicals off",
      "set chkErrors off", "select A1", "click btnSelect", "set cbTypes Formulas", "set chkErrors on", "set chkText off", "select A1",
      "click btnSelect", "set cbTypes Blanks", "select A1", "click btnSelect", "set cbTypes Conditional Formats", "select A1",
      "click btnSelect", "set cbTypes Objects", "click btnSelect", "click btnSelect");
    Assert.Contains("Selection: Data!$A$2,$A$5 (2 cells)", output);
    Assert.Contains("Selection: Data!$A$1:$A$5,$B$1,$C$1 (7 cells)", output);
    Assert.Contains("Selection: Data!$C$4 (1 cell)", output);
    Assert.Contains("Selection: Data!$A$6,$C$6 (2 cells)", output);
    Assert.Contains("Selection: Data!$B$3:$B$4 (2 cells)", output);
    Assert.Contains("Selection: Data!objects Picture 1, Rectangle 2 (2)", output);
    Assert.Equal(2, Count(output, "Selection: Data!objects Picture 1, Rectangle 2 (2)"));
    Assert.Contains("lblCount: Selected: <b>2</b> cells", output);
    Assert.Equal(14, Count(output, "Status bar: "));
  }

  [Fact]
  public void SelectionOfSeveralCellsIsTheScopeElseTheUsedRange()
  {
    // The A1:B3 selection limits the search to B2:B3, while the single cell D9 widens it to the
    // used range and gives B2:B6.
    string output = Pane("set cbTypes Constants", "set chkText off", "set chkLogicals off", "select A1:B3", "click btnSelect", "select D9",
      "click btnSelect");
    Assert.Contains("Selection: Data!$B$2:$B$3 (2 cells)", output);
    Assert.Contains("Selection: Data!$B$2:$B$6 (5 cells)", output);
  }

  [Fact]
  public void NothingFoundShowsTheMessageAndKeepsTheSelection()
  {
    // When nothing matches, the message is shown and the four cells of B1:C2 stay selected.
    string output = Pane("set cbTypes Comments", "select B1:C2", "click btnSelect", "OK");
    Assert.Contains("No cells where found.", output);
    Assert.Contains("lblCount: Selected: <b>4</b> cells", output);
  }

  [Fact]
  public void SelectByValue()
  {
    string[] conditions = { "Equals", "Not equal to", "Greater Than", "Less Than", "In Range", "Not In Range", "Max", "Min", "Uniques" };
    // Each condition is chosen in turn, with "select A1" resetting the scope before each search
    // between 10 and 25.
    string output = Pane(new[] { "set cbTypes Values", "set txtFrom 10", "set txtTo 25" }
      .Concat(conditions.SelectMany(c => new[] { "set cbValuesMethod " + c, "select A1", "click btnSelect" })).ToArray());
    Assert.Contains("Selection: Data!$B$2,$B$6 (2 cells)", output);
    Assert.Contains("Selection: Data!$B$3:$B$5,$C$2 (4 cells)", output);
    Assert.Contains("Selection: Data!$B$3:$B$4,$C$2 (3 cells)", output);
    Assert.Contains("Selection: Data!$B$5 (1 cell)", output);
    Assert.Contains("Selection: Data!$B$2:$B$3,$B$6,$C$2 (4 cells)", output);
    Assert.Contains("Selection: Data!$B$4:$B$5 (2 cells)", output);
    Assert.Contains("Selection: Data!$B$4 (1 cell)", output);
    Assert.Contains("Selection: Data!$A$1,$A$3,$A$5,$B$1,$B$3:$B$5,$C$1:$C$5 (12 cells)", output);
  }

  [Fact]
  public void TextValuesCompareWithoutCaseAndNumbersOnlyWithNumbers()
  {
    // APPLE finds apple in any case, and Greater Than compares text; with Number as the type, the
    // text apple matches nothing.
    string output = Pane("set cbTypes Values", "set cbValuesType Text", "set txtFrom APPLE", "click btnSelect", "select A1",
      "set cbValuesMethod Greater Than", "set txtFrom pear", "click btnSelect", "select A1", "set cbValuesType Number",
      "set cbValuesMethod Equals", "set txtFrom apple", "click btnSelect", "OK");
    Assert.Contains("Selection: Data!$A$2,$A$4 (2 cells)", output);
    Assert.Contains("Selection: Data!$A$5,$C$1 (2 cells)", output);
    Assert.Contains("No cells where found.", output);
  }

  [Fact]
  public void ToBelowFromShowsTheRangeErrorAndSelectsNothing()
  {
    // A To value below From shows the error before any selection is made.
    string output = Pane("set cbTypes Values", "set cbValuesMethod In Range", "set txtFrom 25", "set txtTo 10", "click btnSelect", "OK");
    Assert.Contains("The entered range is not valid.", output);
    Assert.DoesNotContain("Selection:", output);
  }

  [Fact]
  public void SelectByFormatOfTheActiveCell()
  {
    // Each format search takes its reference from the active cell; a count of 2 expects that cell
    // printed once when selected and once as the only match.
    string output = Pane("set cbTypes Format", "set chkBold on", "select B1", "click btnSelect", "set chkBold off",
      "set chkFontColor on", "select B2", "click btnSelect", "set chkFontColor off", "set chkCellColor on", "select B3", "click btnSelect",
      "set chkCellColor off", "set chkItalic on", "select A3", "click btnSelect", "set chkItalic off", "set chkUnderline on", "select A4",
      "click btnSelect");
    Assert.Contains("Selection: Data!$A$1,$B$1,$C$1 (3 cells)", output);
    Assert.Equal(2, Count(output, "Selection: Data!$B$2 (1 cell)"));
    Assert.Equal(2, Count(output, "Selection: Data!$B$3 (1 cell)"));
    Assert.Equal(2, Count(output, "Selection: Data!$A$3 (1 cell)"));
    Assert.Equal(2, Count(output, "Selection: Data!$A$4 (1 cell)"));
  }

  [Fact]
  public void ChoicesAreKeptBetweenSessions()
  {
    Run("sample.txt", About, "ribbon", "set cbTypes Values", "set cbValuesMethod Max", "set cbValuesType Text", "set chkErrors off",
      "set chkBold on", "set btnFormat off");
    // These choices come back only from the registry, because this second run sets none of them
    // itself.
    string output = Run("sample.txt", "ribbon", "pane", "set btnFormat on", "pane");
    Assert.Contains("cbTypes: Values", output);
    Assert.Contains("cbValuesMethod: Max", output);
    Assert.Contains("cbValuesType: Text", output);
    Assert.Contains("chkErrors: Errors [ ] (disabled)", output);
    Assert.Contains("btnFormat: Format [ ]", output);
    // Bold shows checked in one of the two printouts only, which differ by btnFormat.
    Assert.Equal(1, Count(output, "chkBold: Bold [x]"));
  }

  [Fact]
  public void PaneFollowsExcel()
  {
    // Both 500 and 200 are expected to print as a width of 300, while 450 stays as given.
    string output = Run("sample.txt", About, "ribbon", "select A1:B2", "pane", "sheet Sales", "pane", "click btnSelect", "sheet Data",
      "width 500", "width 200", "width 450", "protected", "click btnSelect", "OK");
    Assert.Contains("lblCount: Selected: <b>4</b> cells", output);
    Assert.Contains("lblCount: Selected: <b>0</b> cells (disabled)", output);
    Assert.Contains("btnSelect: disabled", output);
    Assert.Equal(2, Count(output, "Pane width: 300"));
    Assert.Contains("Pane width: 450", output);
    Assert.Contains("This command is not available in Protected View.", output);
  }
}
