/*
 * A CommunityToolkit messenger message whose payload is a single string Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace CardScanner.Models.Messages
{
    public class MessengerMessageAsString(string value) : ValueChangedMessage<string>(value)
    {
    }
}
