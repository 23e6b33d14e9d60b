/*
 * Tests DataManager's contract. Arrays of items are added under a type and read back by ID or as a
 * whole. A second add of the same type, or a batch with a repeated ID, is rejected, and the
 * manager is left as it was. A type that was never added throws on lookup.
 */
using GameFramework;
using Xunit;

namespace MILELOR.Tests
{
    public class DataManagerTests
    {
        /// <summary>
        /// Gives each item the name "Group" plus its ID, so Group(2) has the name "Group2", which
        /// is the value checked below.
        /// </summary>
        private static UIGroupData Group(int id)
        {
            return new UIGroupData { Id = id, Name = "Group" + id };
        }

        [Fact]
        public void ItemsAreFoundByTypeAndId()
        {
            DataManager manager = new DataManager();
            manager.AddData(new IData[] { Group(1), Group(2) }, typeof(UIGroupData));

            Assert.Equal("Group2", manager.GetData<UIGroupData>(2).Name);
            Assert.Equal(2, manager.GetDatas<UIGroupData>().Length);
            // An unknown ID of a known type is null.
            Assert.Null(manager.GetData<UIGroupData>(3));
        }

        [Fact]
        public void ATypeIsAddedOnceAndADuplicateIdLeavesTheManagerUnchanged()
        {
            DataManager manager = new DataManager();
            manager.AddData(new IData[] { Group(1) }, typeof(UIGroupData));

            // ThrowsAny also accepts a subclass of ArgumentException. A type that is already
            // present is refused even when the new item's ID differs.
            Assert.ThrowsAny<System.ArgumentException>(() => manager.AddData(new IData[] { Group(5) }, typeof(UIGroupData)));
            Assert.ThrowsAny<System.ArgumentException>(() => manager.AddData(new IData[] { new UIData { Id = 1 }, new UIData { Id = 1 } }, typeof(UIData)));
            // Still 1 after the rejected UIData batch with two items of ID 1, and ID 5 is not
            // found, so neither failed add left anything behind.
            Assert.Equal(1, manager.DataCount);
            Assert.Null(manager.GetData<UIGroupData>(5));
        }

        [Fact]
        public void AnUnknownTypeThrows()
        {
            DataManager manager = new DataManager();

            // An unknown type throws here, unlike an unknown ID, which gives null.
            Assert.Throws<GameFrameworkException>(() => manager.GetData<UIData>(1));
            Assert.Throws<GameFrameworkException>(() => manager.GetDatas<UIData>());
        }
    }
}
