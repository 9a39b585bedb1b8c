/*
 * Holds a ConfigurationPublishingSetup handler together with one such payload.
 */
using System;

public class CallbackHolder
{
    public Action<ConfigurationPublishingSetup> Handler;

    public ConfigurationPublishingSetup Payload;
}
