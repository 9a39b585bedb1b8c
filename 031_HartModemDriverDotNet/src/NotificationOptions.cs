/// <summary>
/// How a plug-and-play subscription is served; Default makes it a direct subscription.
/// </summary>
internal enum NotificationOptions
{
    Default = 0
}
