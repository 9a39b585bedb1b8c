using System;

using Velledex.CCS.Fdi.Core;

public partial class OnlineDataSource : IOnlineDataSource, IDataSource, IDataNotification, IDisposable, IScannable
{
}
