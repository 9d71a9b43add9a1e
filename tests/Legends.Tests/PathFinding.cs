using Elrizo.Legends.Utils;
using Xunit;

namespace Legends.Tests
{
    public class PathFinding
    {
        [Fact]
        public void QueueReturnsLowestPriorityFirstAndMovesRequeuedItems()
        {
            var queue = new BinaryHeap<string>(4);
            queue.Add("far", 9000);
            queue.Add("near", 2000);
            queue.Add("mid", 5000);
            // Dijkstra queues a hex again when its cost improves: it moves instead of doubling.
            queue.Add("far", 1000);
            Assert.Equal(3, queue.numberOfItems);
            Assert.Equal("far", queue.Remove());
            Assert.Equal("near", queue.Remove());
            Assert.Equal("mid", queue.Remove());
            Assert.True(queue.isEmpty);
        }
    }
}
