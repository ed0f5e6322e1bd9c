/*
 * Tests two parts of the program accelerator's item list without the COM engine: how
 * ManagedPAEngine's comparer orders the rows, and how PAItem turns a state into text. Header and
 * Item build the rows. Headers are flagged IsCategory and items are flagged IsSubItem, with names
 * such as Application#9, so the sorted order can be read back as plain names.
 */
using System.Collections.Generic;
using System.Linq;
using ProgramAcceleratorUI.Classes;
using Xunit;

namespace Tests
{
    // ProgramAcceleratorUI Program accelerator. ManagedPAEngine itself is not built here: its constructor creates the
    // native COM engine.
    public class AcceleratorTests
    {
        private static PAItem Header(Categories c) { return new PAItem { Category = c, IsCategory = true, ItemName = c.ToString() }; }
        private static PAItem Item(Categories c, uint handle) { return new PAItem { Category = c, ItemHandle = handle, IsSubItem = true, ItemName = c + "#" + handle }; }

        [Fact]
        public void ScanListSort_PutsEachHeaderAboveItsItems_CategoriesInOrder_ItemsByHandle()
        {
            // As the engine holds it before InitComplete: the three headers first, then items in
            // the order the engine reported them.
            var list = new List<PAItem>
            {
                Header(Categories.Application), Header(Categories.Data), Header(Categories.Windows),
                Item(Categories.Windows, 7), Item(Categories.Application, 9), Item(Categories.Data, 4),
                Item(Categories.Application, 2), Item(Categories.Windows, 3), Item(Categories.Application, 5),
            };

            // The expected order traced: categories go Application, Data, Windows, each header
            // comes first, then its items by ascending handle, so Application's 9, 2, 5 become 2,
            // 5, 9.
            list.Sort(new ManagedPAEngine.PAItemsCompareClass());

            Assert.Equal(new[] { "Application", "Application#2", "Application#5", "Application#9",
                                 "Data", "Data#4",
                                 "Windows", "Windows#3", "Windows#7" },
                         list.Select(i => i.ItemName).ToArray());
        }

        [Fact]
        public void StateName_ShowsTheStateTextFromTheResources_AndNothingAfterNone()
        {
            var item = new PAItem();
            var names = new List<string>();
            foreach (PAState state in new[] { PAState.Waiting, PAState.Scanning, PAState.Done, PAState.Stop })
            {
                item.State = state;
                names.Add(item.StateName);
            }
            // Stop is expected as Stopped, so the text comes from the resources and is not the
            // enum name.
            Assert.Equal(new[] { "Waiting", "Scanning", "Done", "Stopped" }, names.ToArray());

            // Setting StateName to "None" is expected to read back empty, even though State was
            // last set to Stop.
            item.StateName = "None";
            Assert.Equal("", item.StateName);
        }
    }
}
