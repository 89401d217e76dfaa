/*
 * Checks the small helpers: flag arithmetic on nullable int and long, in-place list swapping and
 * paging, string trimming, comparison and title case, dotted property paths read by reflection,
 * and change notices from the binding base class. Each test calls the static or extension methods
 * directly and asserts their results, including how null input and out-of-range arguments are
 * handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraveNor.Utilities;
using BraveNor.Utilities.Extension;
using DralaNo.Helpers;
using Xunit;

namespace DralaNo.Tests
{
    public class HelperTests
    {
        [Fact]
        public void BitwiseHelper_SetsTestsAndClearsFlags()
        {
            Assert.Equal(5, BitwiseHelper.Or(1, 4));
            // In Or, a null operand acts as 0, but And with null returns null.
            Assert.Equal(4, BitwiseHelper.Or((int?)null, 4));
            Assert.Equal(6L, BitwiseHelper.Or((long?)null, 6L));
            Assert.Equal(2, BitwiseHelper.And(6, 3));
            Assert.Null(BitwiseHelper.And(null, 3));

            // HasBit needs every bit of the mask: 7 holds both bits of 5, while 5 lacks bit 1 of
            // 6.
            Assert.True(BitwiseHelper.HasBit(7, 5));
            Assert.False(BitwiseHelper.HasBit(5, 6));
            // Null holds no bits, even for mask 0.
            Assert.False(BitwiseHelper.HasBit((int?)null, 0));
            // The long overload reaches bits above 32, such as 1L<<40.
            Assert.True(BitwiseHelper.HasBit((long?)(1L << 40 | 1), 1L << 40));

            // 7 without the bits of 5 leaves 2.
            Assert.Equal(2, BitwiseHelper.RemoveBit(7, 5));
            // 6 & ~3 would give 4, yet 6 comes back: bits are cleared only when the value holds
            // the whole mask, as HasBit tests.
            Assert.Equal(6, BitwiseHelper.RemoveBit(6, 3));
            Assert.Equal(2, BitwiseHelper.RemoveBit(2, 1));
            Assert.Null(BitwiseHelper.RemoveBit((int?)null, 1));
            Assert.Equal(1L, BitwiseHelper.RemoveBit((long?)(1L << 40 | 1), 1L << 40));
        }

        [Fact]
        public void LinqExtension_SwapAndPage()
        {
            IList<int> list = new List<int> { 1, 2, 3 };
            // Swap works in place and returns the same list for chaining.
            Assert.Same(list, list.Swap(0, 2));
            Assert.Equal(new[] { 3, 2, 1 }, list);
            // An out-of-range index throws and leaves the list as it was.
            Assert.Throws<ArgumentOutOfRangeException>(() => list.Swap(0, 3));
            Assert.Equal(new[] { 3, 2, 1 }, list);

            var items = Enumerable.Range(1, 250);
            // Pages are 1-based with 50 items by default: page 3 of 1..250 is 201..250.
            Assert.Equal(Enumerable.Range(201, 50), items.Page(3));
            // Page 2 with size 10 gives 11..20.
            Assert.Equal(Enumerable.Range(11, 10), items.Page(2, 10));
            // A null or zero page, or a zero size, returns everything.
            Assert.Equal(250, items.Page(null).Count());
            Assert.Equal(250, items.Page(0).Count());
            Assert.Equal(250, items.Page(2, 0).Count());
        }

        [Fact]
        public void StringExtension_TrimCompareAndTitleCase()
        {
            // Prefix and suffix are matched ignoring case: "abcXY" loses "ab" and "XY".
            Assert.Equal("c", "abcXY".TrimStartEnd("AB", "xy"));
            // In "aba" the prefix and suffix overlap, so only one is removed and "a" stays.
            Assert.Equal("a", "aba".TrimStartEnd("ab", "ba"));
            // Only one occurrence of the prefix is removed, and an empty suffix removes nothing.
            Assert.Equal("abab", "ababab".TrimStartEnd("ab", ""));
            // A prefix longer than the text leaves it unchanged.
            Assert.Equal("ab", "ab".TrimStartEnd("abc", "abc"));
            Assert.Throws<NullReferenceException>(() => "ab".TrimStartEnd(null, "b"));

            Assert.True("Hello".EqualsIgnoreCase("hELLO"));
            Assert.False("Hello".EqualsIgnoreCase("Help"));
            // Two nulls compare equal; null against text does not.
            Assert.True(((string)null).EqualsIgnoreCase(null));
            Assert.False("a".EqualsIgnoreCase(null));

            // Each word gets a capital first letter and a lower-case rest, but an all-caps word
            // such as NASA is kept.
            Assert.Equal("Hello World NASA", "hello wORLD NASA".ToTitleCase());
        }

        private class Node
        {
            public string Name { get; set; }
            public Node Child { get; set; }
        }

        [Fact]
        public void ReflectionExtension_WalksDottedPathAndConverts()
        {
            var root = new Node { Name = "root", Child = new Node { Name = "42" } };
            // Dots walk nested properties, first Child and then Name.
            Assert.Equal("42", root.GetPropValue("Child.Name"));
            // The typed overload converts the string found, so "42" becomes 42.
            Assert.Equal(42, root.GetPropValue<int>("Child.Name"));
            Assert.Equal("root", root.GetPropValue<string>("Name"));
            // A null link along the path, or a missing property, gives null.
            Assert.Null(root.GetPropValue("Child.Child.Name"));
            Assert.Null(root.GetPropValue("Child.Missing"));
            // With a type, a missing property gives default(int), which is 0, while text that is
            // not a number throws FormatException.
            Assert.Equal(0, root.GetPropValue<int>("Missing"));
            Assert.Throws<FormatException>(() => root.GetPropValue<int>("Name"));
        }

        /// <summary>
        /// Counts hook calls so the test can tell when a selection really changed.
        /// </summary>
        private class Binding : GenericBindingObject
        {
            public int Hooks;
            protected override void AfterUpdateSelectedObj(object obj) => Hooks++;
        }

        [Fact]
        public void GenericBindingObject_ChangeNotices()
        {
            var b = new Binding();
            var names = new List<string>();
            b.PropertyChanged += (s, e) => names.Add(e.PropertyName);

            // Setting IsReadonly raises notices for itself and for IsNotReadonly, its inverse.
            b.IsReadonly = true;
            Assert.Equal(new[] { "IsReadonly", "IsNotReadonly" }, names);
            Assert.False(b.IsNotReadonly);

            names.Clear();
            var o = new object();
            b.SelectedObj = o;
            // Assigning the same object again raises no notice and does not run the hook a second
            // time.
            b.SelectedObj = o;
            Assert.Equal(new[] { "SelectedObj" }, names);
            Assert.Equal(1, b.Hooks);
        }
    }
}
