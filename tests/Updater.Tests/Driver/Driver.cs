// Test driver for Updater.Tests: runs a program's own entry point in this process, so Application.StartupPath is the
// temporary folder holding this driver beside the program. On the first idle moment with a form open it prints the
// form's label and text-box texts (check boxes: checked state) and, when asked, clicks one of its buttons.
// A message box, on whatever thread it shows, is printed as "MessageBox=<caption>" and closed.
// Usage: Driver.exe <program.exe> <button field | -> <program args...>
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

static class Driver
{
    [STAThread]
    static void Main(string[] args)
    {
        Assembly program = Assembly.LoadFrom(args[0]);
        bool done = false;
        Application.Idle += (s, e) =>
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Tag == null).ToArray())
            {
                box.Tag = "closing";
                Console.WriteLine("MessageBox=" + box.Text);
                Console.Out.Flush();
                box.BeginInvoke(new Action(box.Close));
            }
            if (done || Application.OpenForms.Count == 0) return;
            done = true;
            Form form = Application.OpenForms[0];
            Print(form);
            if (args[1] != "-")
            {
                object button = form.GetType().GetField(args[1], BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
            }
        };
        program.EntryPoint.Invoke(null, new object[] { args.Skip(2).ToArray() });
    }

    static void Print(Control parent)
    {
        foreach (Control c in parent.Controls)
        {
            if (c is Label || c is TextBoxBase) Console.WriteLine(c.Name + "=" + c.Text);
            if (c is CheckBox) Console.WriteLine(c.Name + "=" + ((CheckBox)c).Checked);
            Print(c);
        }
        Console.Out.Flush();
    }
}
