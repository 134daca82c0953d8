using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Reaches the private parts of the forms, and answers the modal dialogs that a call opens.
/// </summary>
internal static class Ui
{
    private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    public static T Get<T>(object owner, string field)
    {
        return (T)owner.GetType().GetField(field, Members).GetValue(owner);
    }

    /// <summary>
    /// Calls a private or protected method; an exception it throws is thrown as it is.
    /// </summary>
    public static object Call(object owner, string method, params object[] args)
    {
        try
        {
            return owner.GetType().GetMethod(method, Members).Invoke(owner, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
    }

    /// <summary>
    /// Clicks a button, also one on a page that is not shown.
    /// </summary>
    public static void Click(Control button)
    {
        Call(button, "OnClick", EventArgs.Empty);
    }

    public static void Wait(int milliseconds)
    {
        var end = DateTime.Now.AddMilliseconds(milliseconds);
        while (DateTime.Now < end)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Runs the action and hands each modal dialog it opens to answer; returns the text of each
    /// message box, or the title of another dialog.
    /// </summary>
    public static List<string> Answer(Action action, Action<Form> answer)
    {
        var shown = new List<string>();
        using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
        {
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in new ArrayList(Application.OpenForms))
                {
                    if (form.Modal && form.Visible && form.DialogResult == DialogResult.None)
                    {
                        var text = form.GetType().GetField("msgbox_text", Members);
                        shown.Add(text == null ? form.Text : (string)text.GetValue(form));
                        answer(form);
                    }
                }
            };
            timer.Start();
            action();
        }
        return shown;
    }

    public static Action<Form> Result(DialogResult result)
    {
        return form => form.DialogResult = result;
    }

    /// <summary>
    /// Chooses the folder in a folder dialog, and answers OK to any other dialog.
    /// </summary>
    public static Action<Form> Folder(string path)
    {
        return form =>
        {
            var dialog = form.GetType().GetField("owner", Members);
            if (dialog != null)
            {
                ((FolderBrowserDialog)dialog.GetValue(form)).SelectedPath = path;
            }
            form.DialogResult = DialogResult.OK;
        };
    }
}
