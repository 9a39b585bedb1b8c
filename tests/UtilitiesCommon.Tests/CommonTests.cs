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
    }
}
