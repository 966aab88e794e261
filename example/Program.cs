// The example host: does Excel's part. It registers the add-in as regasm would, or opens a workbook in the
// Excel stand-in, loads the registered add-ins and reads the user's actions from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ObroVik.MSO;
using ObroVik.XL;
using Excel = Microsoft.Office.Interop.Excel;

static class Program
{
  static List<ADXAddinModule> modules;
  /// <summary>
  /// Dialogs already printed and answered, so the Idle handler prompts once per open dialog; a
  /// dialog that the answer left open is removed from it again.
  /// </summary>
  static readonly HashSet<Form> answered = new HashSet<Form>();

  [STAThread]
  static void Main(string[] args)
  {
    if (args.Length == 0)
    {
      Console.WriteLine("usage: Example.exe register | unregister | <workbook file> [Excel version, 16.0] [/automation]");
      return;
    }
    if (args[0] == "register" || args[0] == "unregister")
    {
      Register(args[0] == "register" ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute));
      return;
    }
    // The version is the first argument after the workbook that does not start with '/'; e.g.
    // 'book.xlsx /automation 15.0' gives version 15.0 and UserControl false.
    var app = new Excel.Application
    {
      Version = args.Skip(1).FirstOrDefault(a => !a.StartsWith("/")) ?? "16.0",
      UserControl = !args.Contains("/automation")
    };
    // Hooked before the modules load, so that a modal dialog shown while loading can also be
    // answered.
    Application.Idle += AnswerDialog;
    modules = ADXAddinModule.Load(app, () => app.Workbooks.Open(args[0]));
    Console.WriteLine("Add-ins loaded: " + modules.Count);
    string line;
    while ((line = Read()) != null && line != "quit")
    {
      // Splits at the first space only: 'set txtFrom 1 2' gives the command 'set' and the argument
      // 'txtFrom 1 2'.
      try { Do(app, line.Split(new[] { ' ' }, 2)); }
      catch (Exception ex) { Console.WriteLine("Error: " + ex.Message); }
      Application.DoEvents();
    }
    app.Quit();
  }

  /// <summary>What regasm does: calls the assembly's COM register or unregister functions with their types.</summary>
  static void Register(Type attribute)
  {
    var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xlSelectSpecialCells.dll"));
    // Looks at public concrete classes and at the static methods each one declares itself, of any
    // visibility; every method marked with the attribute is called with the class as its only
    // argument.
    foreach (Type type in assembly.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract))
      foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
        if (method.IsDefined(attribute)) method.Invoke(null, new object[] { type });
  }

  static string Read()
  {
    string line = Console.ReadLine();
    // Echoes the line with a '> ' prefix, so the output shows each input next to its results; null
    // means end of input.
    if (line != null) Console.WriteLine("> " + line);
    return line;
  }

  static void Do(Excel.Application app, string[] command)
  {
    string arg = command.Length > 1 ? command[1] : "";
    switch (command[0])
    {
      case "ribbon": Press(modules.SelectMany(m => m.Components.OfType<ADXRibbonButton>())); break;
      case "toolbar": Press(Bars(false)); break;
      case "menu": Press(Bars(true)); break;
      case "select": ((Excel.Worksheet)app.ActiveSheet).get_Range(arg).Select(); break;
      case "sheet": ((Excel.Sheet)app.ActiveWorkbook.Sheets.Find(s => ((Excel.Sheet)s).Name == arg)).Activate(); break;
      case "minimize": app.ActiveWindow.WindowState = Excel.XlWindowState.xlMinimized; break;
      case "restore": app.ActiveWindow.WindowState = Excel.XlWindowState.xlNormal; break;
      case "close": app.ActiveWorkbook.Close(); break;
      case "protected": app.ActiveProtectedViewWindow = new Excel.ProtectedViewWindow(); break;
      // Enum.Parse is case-sensitive here, so 'blue' throws and the loop prints the error.
      case "scheme": modules.ForEach(m => m.ChangeOfficeColorScheme((OfficeColorScheme)Enum.Parse(typeof(OfficeColorScheme), arg))); break;
      case "pane": Print(Pane()); break;
      case "width": Pane().Width = int.Parse(arg); Console.WriteLine("Pane width: " + Pane().Width); break;
      // The first word names the control and the rest after the first space is the value; with no
      // space, IndexOf gives -1 and the value is the whole argument.
      case "set": Set(Find(arg.Split(' ')[0]), arg.Substring(arg.IndexOf(' ') + 1)); break;
      case "click": Click(Find(arg)); break;
      default: Console.WriteLine("Commands: ribbon, toolbar, menu, select <A1:B2>, sheet <name>, minimize, restore, close, protected, scheme <Blue|Silver|Black>, pane, width <pixels>, set <control> <value>, click <control>, quit"); break;
    }
  }

  /// <summary>The buttons on Excel's menu bar ("Worksheet Menu Bar"), or on the other command bars.</summary>
  static IEnumerable<ADXControl> Bars(bool menu) =>
    modules.SelectMany(m => m.Components.OfType<ADXCommandBar>()).Where(b => (b.CommandBarName == "Worksheet Menu Bar") == menu).SelectMany(Buttons);

  /// <summary>
  /// A command bar button is yielded itself; any other control is searched through its children, so
  /// buttons inside nested popups are found.
  /// </summary>
  static IEnumerable<ADXControl> Buttons(ADXControl control) =>
    control.Controls.SelectMany(c => c is ADXCommandBarButton ? new[] { c } : Buttons(c));

  static void Press(IEnumerable<ADXControl> buttons)
  {
    ADXControl button = buttons.FirstOrDefault();
    if (button == null) Console.WriteLine("No add-in button there");
    else button.Press();
  }

  /// <summary>
  /// Takes the first non-null pane instance among all managers' items; with none it throws, and the
  /// loop prints 'no task pane'.
  /// </summary>
  static ADXExcelTaskPane Pane() =>
    modules.SelectMany(m => m.Components.OfType<ADXExcelTaskPanesManager>()).SelectMany(m => m.Items)
      .Select(i => i.TaskPaneInstance).FirstOrDefault(p => p != null) ?? throw new InvalidOperationException("no task pane");

  static Control Find(string name) => Pane().Controls.Find(name, true).FirstOrDefault() ?? throw new ArgumentException("no control " + name);

  /// <summary>
  /// Depth-first, each control before its children, with siblings ordered by top and then by left,
  /// so the output follows the on-screen layout.
  /// </summary>
  static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().OrderBy(c => c.Top).ThenBy(c => c.Left).SelectMany(c => new[] { c }.Concat(All(c)));

  /// <summary>Prints the pane's visible controls: name, text, state.</summary>
  static void Print(ADXExcelTaskPane pane)
  {
    Console.WriteLine("Pane " + (pane.Visible ? "shown" : "hidden"));
    foreach (Control c in All(pane).Where(c => c.Visible && c.Name != ""))
      Console.WriteLine("  " + c.Name + ": " + c.Text + (c is CheckBox box ? (box.Checked ? " [x]" : " [ ]") : "")
        + (c is XtraUserControl user ? " skin " + user.LookAndFeel.SkinName : "") + (c.Enabled ? "" : " (disabled)"));
  }

  static void Set(Control control, string value)
  {
    // An unknown combo item gives index -1 and clears the selection; a check box is checked by
    // 'on' and unchecked by anything else.
    if (control is ComboBox combo) combo.SelectedIndex = combo.Items.IndexOf(value);
    else if (control is CheckBox check) check.Checked = value == "on";
    else control.Text = value;
  }

  static void Click(Control control)
  {
    // Calls the protected OnClick through reflection, raising Click as a user's click would.
    if (!control.Enabled) Console.WriteLine(control.Name + ": disabled");
    else typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
  }

  /// <summary>A dialog opened: prints it and presses the button (or link) the user names.</summary>
  static void AnswerDialog(object sender, EventArgs e)
  {
    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
    if (dialog == null) return;
    answered.Add(dialog);
    Console.WriteLine("Dialog " + dialog.Text + ": " + string.Join(" | ", All(dialog).Where(c => c is Label || c is ButtonBase).Select(c => c.Text)));
    string answer = Read();
    // The answer must equal a button's or link's text exactly; anything else, end of input
    // included, cancels the dialog.
    Control target = All(dialog).FirstOrDefault(c => (c is ButtonBase || c is LinkLabel) && c.Text == answer);
    if (target == null) dialog.DialogResult = DialogResult.Cancel;
    else Click(target);
    // When the click left the dialog open, it is forgotten, so the next Idle event prompts for it
    // again.
    if (dialog.DialogResult == DialogResult.None) answered.Remove(dialog);
  }
}
