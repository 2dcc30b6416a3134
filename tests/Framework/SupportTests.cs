/*
 * Tests assorted support helpers: generic XML serialization to documents, strings and files, HTML
 * stripping and whitespace removal, and building SQL LIKE patterns. It also checks an email
 * pattern, a phone format, value comparison, null-date mapping, dictionary copy and subtract,
 * ArrayList conversion, concurrent event add and remove, and binary deep cloning. Settings and
 * Node are the serialized fixtures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TorleVio.Framework.Support;
using TorleVio.Framework.Support.Collections;
using TorleVio.Framework.Support.Serialization;
using TorleVio.Framework.Support.Strings;

namespace TorleVio.Tests.Framework
{
    public class Settings
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public List<string> Tags { get; set; }
    }

    [Serializable]
    public class Node
    {
        public string Name;
        public Node Child;
    }

    [TestClass]
    public class SupportTests
    {
        // F1
        [TestMethod]
        public void XmlClassSerializer_RoundTripsThroughDocumentStringAndFile()
        {
            // The '<' in Name checks that escaping survives every round trip.
            var settings = new Settings { Name = "a<b", Count = 3, Tags = new List<string> { "x", "y" } };
            var serializer = new XmlClassSerializer<Settings>();
            XmlDocument doc = serializer.Serialize(settings);
            // The root element is named after the class, and each property becomes a child
            // element.
            Assert.AreEqual("3", doc.SelectSingleNode("/Settings/Count").InnerText);
            Assert.AreEqual("a<b", serializer.Deserialize(doc).Name);
            Assert.AreEqual("y", serializer.Deserialize(doc.OuterXml).Tags[1]);

            // The file is read back, also by a plain XML reader (its declared encoding matches its bytes).
            string file = Path.GetTempFileName();
            try
            {
                // WriteFile reports success with true.
                Assert.IsTrue(XmlClassSerializer<Settings>.WriteFile(file, settings));
                Settings read = XmlClassSerializer<Settings>.ReadFile(file);
                Assert.AreEqual("a<b", read.Name);
                Assert.AreEqual(3, read.Count);
                var loaded = new XmlDocument();
                loaded.Load(file);
                Assert.AreEqual("a<b", serializer.Deserialize(loaded).Name);
            }
            finally { File.Delete(file); }
            // After the file is deleted, ReadFile still returns an object, here one with a null
            // Name, rather than null.
            Assert.IsNull(XmlClassSerializer<Settings>.ReadFile(file).Name);
        }

        // F2
        [TestMethod]
        public void StringHelpers_StripHtmlWildcardValidateAndFormat()
        {
            // Tags are removed, even one whose attributes span a newline, and the text between
            // them is kept.
            Assert.AreEqual("bold and text", HtmlHelper.RemoveHtml("<b>bold</b> and <i\n class='x'>text</i>"));
            string spaced = " a b\r\n\tc ";
            // Spaces, CR, LF and tab are all removed in place through the ref argument.
            HtmlHelper.ClearAllWhiteSpaces(ref spaced);
            Assert.AreEqual("abc", spaced);

            // A '%' is added at either end where missing, '*' becomes '%', and '-' becomes "% ".
            // For example "-a-b" gives "% a% b%", blank input collapses to "%", and empty input
            // stays empty.
            var wildcards = new Dictionary<string, string> {
                { " abc ", "%abc%" }, { "-a-b", "% a% b%" }, { "*ab*c", "%ab%c%" }, { "%ab%", "%ab%" }, { "%ab", "%ab%" }, { "   ", "%" }, { "", "" }
            };
            foreach (var pair in wildcards)
            {
                string value = pair.Key;
                SQLWildcardHelper.AssignWildcardsToWord(ref value);
                Assert.AreEqual(pair.Value, value, pair.Key);
            }

            // The pattern is a fragment, so it is anchored here and matched case-insensitively.
            var email = new Regex("^" + RegexValidators.Email + "$", RegexOptions.IgnoreCase);
            Assert.IsTrue(email.IsMatch("first.last+tag@mail.example.com"));
            Assert.IsFalse(email.IsMatch("first@last@example.com"));
            // PhoneNumber is a format string with three placeholders.
            Assert.AreEqual("(555) 123-4567", string.Format(StringFormatters.PhoneNumber, "555", "123", "4567"));
        }

        // F3
        [TestMethod]
        public void SmallHelpers_CompareDatesDictionariesListsAndEvents()
        {
            // Arrays compare element by element; an array and a scalar, or an object and null, are
            // unequal, while two nulls are equal.
            Assert.IsTrue(CompareHelper.ObjectEquals(new[] { 1, 2 }, new[] { 1, 2 }));
            Assert.IsFalse(CompareHelper.ObjectEquals(new[] { 1, 2 }, new[] { 1, 3 }));
            Assert.IsFalse(CompareHelper.ObjectEquals(new[] { 1 }, 1));
            Assert.IsFalse(CompareHelper.ObjectEquals(new object(), null));
            Assert.IsTrue(CompareHelper.ObjectEquals(null, null));

            // NullDate is the sentinel that maps to and from null.
            Assert.IsNull(DateHelper.GetNullableDateTime(DateHelper.NullDate));
            Assert.AreEqual(DateHelper.NullDate, DateHelper.GetFakeNullableDateTime(null));
            var day = new DateTime(2020, 2, 29);
            Assert.AreEqual(day, DateHelper.GetFakeNullableDateTime(DateHelper.GetNullableDateTime(day)));

            var to = new Dictionary<string, int> { { "a", 9 } };
            // Existing keys in the target are kept: "a" stays 9 and only "b" is added.
            DictionaryHelper<string, int>.CopyContents(new Dictionary<string, int> { { "a", 1 }, { "b", 2 } }, to);
            Assert.AreEqual(9, to["a"]);
            Assert.AreEqual(2, to["b"]);
            // Keys are removed when present in the second dictionary, whatever its value.
            DictionaryHelper<string, int>.SubtractContents(to, new Dictionary<string, int> { { "a", 0 } });
            CollectionAssert.AreEquivalent(new[] { "b" }, new List<string>(to.Keys));

            List<string> converted = ListAdapter<string>.Convert(new ArrayList { "x", "y" });
            CollectionAssert.AreEqual(new[] { "x", "y" }, converted);

            int calls = 0;
            EventHandler handler = (s, e) => calls++;
            EventHandler myEvent = null;
            // The same handler added twice is invoked twice. After one removal it runs once,
            // giving 2 + 1 = 3 calls.
            Events.AddEventHandler(ref myEvent, handler);
            Events.AddEventHandler(ref myEvent, handler);
            myEvent(this, EventArgs.Empty);
            Events.RemoveEventHandler(ref myEvent, handler);
            myEvent(this, EventArgs.Empty);
            Assert.AreEqual(3, calls);

            // Adds and removes from several threads at once lose no update.
            EventHandler shared = null;
            // Each iteration adds its own delegate and even iterations remove it again: 4000 adds
            // minus 2000 removes leaves 2000.
            System.Threading.Tasks.Parallel.For(0, 4000, i =>
            {
                EventHandler own = (s, e) => calls += i;
                Events.AddEventHandler(ref shared, own);
                if (i % 2 == 0) Events.RemoveEventHandler(ref shared, own);
            });
            Assert.AreEqual(2000, shared.GetInvocationList().Length);
        }

        [TestMethod]
        public void CloneObjectBinary_MakesADeepCopy()
        {
            var original = new Node { Name = "root", Child = new Node { Name = "child" } };
            // Node is [Serializable]; the clone's child is a new object with the same data.
            var clone = (Node)CloneHelper.CloneObjectBinary(original);
            Assert.AreNotSame(original.Child, clone.Child);
            Assert.AreEqual("child", clone.Child.Name);
        }
    }
}
