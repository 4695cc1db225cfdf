/*
 * Exception that is also a notification, so it can be thrown and then shown in the notification
 * dialog unchanged. Its MoreInfo is its own stack trace and ignores assignment. An inner
 * exception's error messages are split on CRLF into the empty-key content group.
 */
using Posh.Notifications;
using Precision.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Posh;

public sealed class PoshException : ApplicationException, INotification
{
    public const string DefaultTitle = "Oh Golly!";
    public string Header { get; set; }

    public string MoreInfo { get => StackTrace; set { } }
    public bool HasMoreInfo => true;

    public string Icon => "&#xe403;";

    public string Title { get; set; } = DefaultTitle;

    public PoshException() { }
    
    public PoshException(string header, params string[] messages) : base(header)
    {
        Header = header;
        if (messages.Any())
            Messages.AddRange(messages);
    }

    public PoshException(Exception innerException, string header, params string[] messages) : this(header, messages)
    {
        if(innerException!=null)
            Content.Add("", innerException.GetErrorMessages().Split("\r\n").ToList());
    }

    public Dictionary<string,List<string>> Content { get; init; } = new Dictionary<string,List<string>>();

    public List<string> Messages { get; init; } = new List<string>();
}
