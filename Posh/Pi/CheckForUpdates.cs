/*
 * An empty request message whose asynchronous reply is a bool, for the CommunityToolkit messenger.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace Posh.Pi;

public class CheckForUpdates : AsyncRequestMessage<bool>
{ }
