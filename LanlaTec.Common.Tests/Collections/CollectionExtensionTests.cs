/*
 * Tests the predicate-based IndexOf and the ToDelimitedString extension methods with NUnit. Each
 * test grows and shrinks one list, so every assertion depends on the list state left by the steps
 * before it. Argument checks use ExceptionAssert with the expected parameter name and a lambda
 * that makes the failing call.
 */
using System;
using System.Collections.Generic;
using LanlaTec.Common.Collections;
using LanlaTec.Common.Tests.Collections;
using NUnit.Framework;

namespace LanlaTec.Common.Tests.Collections
{
  [TestFixture]
  public class CollectionExtensionTests
  {
    [Test]
    public void GetIndex()
    {
      // The list holds strings, so each predicate parses the item with Convert.ToInt32 before
      // comparing it with these ints.
      int one=1;
      int two=2;
      List<string> list=null;

      // Null Cases
      ExceptionAssert.AssertNullArgumentException("list", () => list.IndexOf(item => Convert.ToInt32(item) == one));

      // Empty List
      list=new List<string>();
      // A predicate that matches nothing yields -1, the same result as searching an empty list.
      Assert.AreEqual(-1, list.IndexOf(item => Convert.ToInt32(item) == one));

      // One Item
      list.Add("1");
      Assert.AreEqual(0, list.IndexOf(item => Convert.ToInt32(item) == one));
      Assert.AreEqual(-1, list.IndexOf(item => Convert.ToInt32(item) == two));

      // Two Items
      list.Add("2");
      Assert.AreEqual(1, list.IndexOf(item => Convert.ToInt32(item) == two));

      // One Item - Missing First One
      list.RemoveAt(0);
      // RemoveAt(0) left only "2", so "1" is no longer found and "2" moves from index 1 to index
      // 0.
      Assert.AreEqual(-1, list.IndexOf(item => Convert.ToInt32(item) == one));
      Assert.AreEqual(0, list.IndexOf(item => Convert.ToInt32(item) == two));

      // Empty List - No Items
      list.RemoveAt(0);
      Assert.AreEqual(-1, list.IndexOf(item => Convert.ToInt32(item) == two));
    }

    [Test]
    public void ToDelimitedString()
    {
      // Null Cases
      IList<int> list=null;
      string delimiter=null;
      // Both arguments are null here, yet the expected parameter is list, so the list is validated
      // before the delimiter.
      ExceptionAssert.AssertNullArgumentException("list", () => list.ToDelimitedString(null));
      list=new List<int>();

      ExceptionAssert.AssertNullArgumentException("delimiter", () => list.ToDelimitedString(null));
      delimiter=string.Empty;

      ExceptionAssert.AssertEmptyStringArgumentException("delimiter", () => list.ToDelimitedString(delimiter));
      delimiter=", ";

      // Empty List
      Assert.AreEqual(string.Empty, list.ToDelimitedString(delimiter));

      // One Item
      list.Add(1);
      Assert.AreEqual("1", list.ToDelimitedString(delimiter));

      // Two Items
      list.Add(2);
      Assert.AreEqual("1, 2", list.ToDelimitedString(delimiter));

      // Three Items
      list.Add(3);
      Assert.AreEqual("1, 2, 3", list.ToDelimitedString(delimiter));

      // Three Items - Missing First One
      list.RemoveAt(0);
      Assert.AreEqual("2, 3", list.ToDelimitedString(delimiter));

      // Null Cases
      string lastDelimiter=null;
      // The overload with a separate last-item delimiter applies the same null and empty checks to
      // that delimiter.
      ExceptionAssert.AssertNullArgumentException("lastItemDelimiter", () => list.ToDelimitedString(delimiter, lastDelimiter));
      lastDelimiter=string.Empty;

      ExceptionAssert.AssertEmptyStringArgumentException("lastItemDelimiter", () => list.ToDelimitedString(delimiter, lastDelimiter));
      lastDelimiter=" and ";

      // Two Items - Last Item Assertion
      Assert.AreEqual("2 and 3", list.ToDelimitedString(delimiter, lastDelimiter));

      // Three Items - Last Item Assertion
      list.Add(1);
      // For [2, 3, 1] the plain delimiter joins the earlier items and lastItemDelimiter goes
      // before the final item; with two items only " and " appears.
      Assert.AreEqual("2, 3 and 1", list.ToDelimitedString(delimiter, lastDelimiter));

      // With Function
      Assert.AreEqual("1, 2, 0", list.ToDelimitedString(delimiter, item => (item-1).ToString()));
      // The function formats each item before joining, so 2, 3, 1 become 1, 2, 0.
      Assert.AreEqual("1, 2 and 0", list.ToDelimitedString(delimiter, lastDelimiter, item => (item-1).ToString()));
    }
  }
}
