using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velledex.Utilities.Common;
using Xunit;

namespace UtilitiesCommon.Tests
{
    public class CommonTests
    {
        [Fact]
        public void ForEachVisitsEveryItemEvenWhenTheActionRemovesItFromTheCollection()
        {
            var items = new ObservableCollection<string> { "page", "group", "parameter" };
            var visited = new List<string>();

            items.ForEach(item => { visited.Add(item); items.Remove(item); });

            Assert.Equal(new[] { "page", "group", "parameter" }, visited);
            Assert.Empty(items);
        }

        [Fact]
        public void DataSourceSpellingsOfTheScreenPartsMeetOnTheSameKeys()
        {
            // 089 registers models under these six sources and 063 keys its node lists by the other
            // spellings; the host's node source must find both.
            var registered = new[] { ViewDataSource.Device, ViewDataSource.OfflineDevice, ViewDataSource.Historic, ViewDataSource.Template, ViewDataSource.OfflineTemplate, ViewDataSource.ConventionalDevice };
            var selection = new[] { ViewDataSource.ONLINE, ViewDataSource.OFFLINE, ViewDataSource.HISTORIC, ViewDataSource.TEMPLATE_ONLINE, ViewDataSource.TEMPLATE_OFFLINE, ViewDataSource.CONVENTIONAL_DEVICE };
            Assert.Equal(6, registered.Distinct().Count());
            Assert.Equal(registered, selection);

            // 132 switches over these in one statement, so they must stay apart.
            var saveCancelSources = new[] { ViewDataSource.Online, ViewDataSource.OnlineApp, ViewDataSource.Offline, ViewDataSource.Wireless, ViewDataSource.Payload };
            Assert.Equal(5, saveCancelSources.Distinct().Count());
            Assert.Equal(ViewDataSource.None, default(ViewDataSource));
        }
    }
}
