/*
 * Defines the notification shape the dialogs bind to, with two implementations. Notification holds
 * a title, header, icon, free messages and keyed content groups, and its static Show builds one
 * and displays it. ExceptionNotification fills these from an exception: the stack trace goes into
 * MoreInfo and the distinct messages of the inner-exception chain go under the empty key.
 */
using Posh.Pi;
using Precision.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Posh.Notifications;

public interface INotification
{
    public string Header { get; set; }

    public string MoreInfo { get; set; }
    public bool HasMoreInfo{ get; }
    string Icon { get; }
    string Title { get; set; }
    List<string> Messages { get; }
    Dictionary<string, List<string>> Content { get; init; }
}

public class Notification : INotification
{
    public static void Show(string title=null, string header=null, string message=null, string icon=null)
    {
        var notification = new Notification()
        {
            Title =title,
            Header = header,
            Icon = icon
        };

        if (message.IsNotNullOrEmpty())
            notification.AddContent(message);

        notification.ShowNotificationDialog(); 
    }


    public string Header { get; set; }
    public string MoreInfo { get; set; }
    public bool HasMoreInfo => MoreInfo.IsNotNullOrEmpty();

    public string Title { get; set; }

    public string Icon { get; set; } = "&#xe401;";

    public List<string> Messages { get; } = new();

    public Dictionary<string, List<string>> Content { get; init; } = new();

    /// <summary>
    /// A null key is stored as the empty key, and a repeated key appends to its group, so
    /// AddContent("A","x") then AddContent("A","y") leaves A holding x and y.
    /// </summary>
    public void AddContent(string key, params string[] message)
    {
        key ??= "";
        if (!Content.ContainsKey(key))
            Content.Add(key, new());

        Content[key].AddRange(message);
    }
    public void AddContent(string message)
    {
        Messages.Add(message);
    }
}

public sealed class ExceptionNotification : Notification
{
    public ExceptionNotification()
    {
        Icon = "&#xe11d;";
        Title = "Unexpected Error";
    }
    public ExceptionNotification(Exception ex, string message) : this()
    {            
        Title = PoshException.DefaultTitle;
        Header = message;
        MoreInfo = ex.ExtractStackTrace();

        // The HashSet drops messages repeated along the chain, and the set does not guarantee the
        // order of the resulting list.
        var content = new HashSet<string>();
        while (ex != null)
        {
            content.Add(ex.Message);
            ex = ex.InnerException;
        }
        Content.Add("", content.ToList());
    }
}
