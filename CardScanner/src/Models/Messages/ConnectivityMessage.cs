/*
 * A CommunityToolkit messenger message whose payload is a single bool Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace CardScanner.Models.Messages
{
    public class ConnectivityMessage(bool value) : ValueChangedMessage<bool>(value)
    {
    }
}
