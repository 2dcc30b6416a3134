/*
 * Tests ReflectionHelper and MappingBase on small fixture classes. ReflectionHelper creates
 * objects by type name and reads and writes fields and properties, with Type overloads reaching
 * static members. It also invokes parameterless methods and collects member values filtered by
 * readability, writability or value type. MappingBase pairs same-named properties of a Left and a
 * Right object, copies values in a chosen direction and raises MappingSynced or MappingSkipped for
 * each pair.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TorleVio.Framework.Support.Refection;
using TorleVio.Framework.Support.Sync;

namespace TorleVio.Tests.Framework
{
    /// <summary>
    /// Mixes static and instance fields, settable and get-only properties, and methods with and
    /// without parameters, so each reflection path has a target.
    /// </summary>
    public class Sample
    {
        /// <summary>
        /// This static is shared by every test in the process, so its value outlives the test that
        /// sets it.
        /// </summary>
        public static int Counter;
        public static string Label { get; set; }
        public static string Describe() { return "static:" + Label; }
        public string Name;
        public int Size { get; set; }
        /// <summary>
        /// Derived from Size: Size 7 gives "C7".
        /// </summary>
        public string Code { get { return "C" + Size; } }
        public string Shout() { return Name.ToUpper(); }
        /// <summary>
        /// The listing reports 8 for Size 7, so it calls this method with the default by of 1.
        /// </summary>
        public int Grow(int by = 1) { return Size + by; }
        public void Clear() { Name = null; }
    }

    public class Person
    {
        public string Name { get; set; }
        public int Age { get; set; }
        /// <summary>
        /// The private setter lets a mapping read Id but not write it; the constructor always sets
        /// "p".
        /// </summary>
        public string Id { get; private set; }
        public Person() { Id = "p"; }
    }

    public class PersonView
    {
        public string Name { get; set; }
        public int Age { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// Person has no Extra, so automatic mapping pairs only Name, Age and Id.
        /// </summary>
        public string Extra { get; set; }
    }

    [TestClass]
    public class ReflectionAndSyncTests
    {
        // F4
        [TestMethod]
        public void ReflectionHelper_CreatesGetsSetsInvokesAndLists()
        {
            // The string is the assembly-qualified type name, the form the helper resolves.
            var sample = (Sample)ReflectionHelper.CreateNewObject(typeof(Sample).FullName + ", " + typeof(Sample).Assembly.FullName);
            Assert.IsInstanceOfType(typeof(Sample).CreateNewObject(), typeof(Sample));
            ReflectionHelper.SetMemberValue(sample, "Name", "abc");
            ReflectionHelper.SetMemberValue(sample, "Size", 7);
            Assert.AreEqual("abc", ReflectionHelper.GetMemberValue(sample, "Name"));
            Assert.AreEqual("C7", ReflectionHelper.GetMemberValue(sample, "Code"));
            Assert.IsTrue(ReflectionHelper.HasMethod(sample, "Shout"));
            Assert.AreEqual("ABC", ReflectionHelper.GetMethodValue(sample, "Shout"));

            // The Type overloads reach static members.
            ReflectionHelper.SetMemberValue(typeof(Sample), "Counter", 5);
            ReflectionHelper.SetMemberValue(typeof(Sample), "Label", "L");
            Assert.AreEqual(5, ReflectionHelper.GetMemberValue(typeof(Sample), "Counter"));
            Assert.AreEqual("L", ReflectionHelper.GetMemberValue(typeof(Sample), "Label"));
            // ThrowsExactly requires the base Exception type itself, not a subclass.
            Assert.ThrowsExactly<Exception>(() => ReflectionHelper.GetMemberValue(typeof(Sample), "Missing"));

            // A static method is found by name and invoked without arguments.
            Assert.IsTrue(ReflectionHelper.HasMethod(typeof(Sample), "Describe"));
            Assert.IsFalse(ReflectionHelper.HasMethod(typeof(Sample), "Missing"));
            Assert.AreEqual("static:L", ReflectionHelper.GetSharedMethodValue(typeof(Sample), "Describe"));

            // Readable values hold fields, readable properties and parameterless methods.
            Dictionary<string, object> values = ReflectionHelper.GetAllReadableValues(sample);
            Assert.AreEqual("abc", values["Name"]);
            Assert.AreEqual(7, values["Size"]);
            Assert.AreEqual("C7", values["Code"]);
            Assert.AreEqual("ABC", values["Shout"]);
            Assert.AreEqual(8, values["Grow"]);
            // Name is unchanged after listing, so the void method Clear was not invoked.
            Assert.AreEqual("abc", sample.Name);
            // The generic overload keeps only values of type string, so the int Size is dropped.
            Dictionary<string, string> strings = ReflectionHelper.GetAllReadableValues<string>(sample);
            Assert.IsFalse(strings.ContainsKey("Size"));
            Assert.AreEqual("C7", strings["Code"]);
        }

        [TestMethod]
        public void GetAllValues_WritableSkipsGetOnlyProperties()
        {
            // Writable keeps only members that can be set; the get-only Code and the method Shout
            // are excluded.
            var values = ReflectionHelper.GetAllValues(new Sample { Size = 2 }, ReflectionHelper.MethodAccessPermissions.Writable);
            Assert.AreEqual(2, values["Size"]);
            Assert.IsFalse(values.ContainsKey("Code"));
            Assert.IsFalse(values.ContainsKey("Shout"));
        }

        // F5
        [TestMethod]
        public void MappingBase_PairsSameNamedPropertiesAndSyncsBothWays()
        {
            var person = new Person { Name = "Ann", Age = 30 };
            var view = new PersonView { Extra = "e" };
            var mapping = new MappingBase { Left = person, Right = view };
            var synced = new List<string>();
            var skipped = new List<string>();
            mapping.MappingSynced += (s, e) => synced.Add(e.ComparisonLine.LeftMapping.PropertyName);
            mapping.MappingSkipped += (s, e) => skipped.Add(e.Message);
            // Pairs by property name: Name, Age and Id match, and Extra has no partner, giving
            // three mappings.
            mapping.AutoAddMappings();
            Assert.AreEqual(3, mapping.Mappings.Count);

            // Id is copied to the view because PersonView.Id has a public setter.
            mapping.Sync(MappingBase.SyncDirection.LeftToRight);
            Assert.AreEqual("Ann", view.Name);
            Assert.AreEqual(30, view.Age);
            Assert.AreEqual("p", view.Id);
            CollectionAssert.AreEquivalent(new[] { "Name", "Age", "Id" }, synced);

            // Back the other way the get-only Id is skipped.
            view.Name = "Bob";
            view.Id = "q";
            synced.Clear();
            // Going back, Name and Age are written. Person.Id's setter is private, so that pair
            // raises one MappingSkipped whose message names Id, and Id stays "p".
            mapping.Sync(MappingBase.SyncDirection.RightToLeft);
            Assert.AreEqual("Bob", person.Name);
            Assert.AreEqual("p", person.Id);
            CollectionAssert.AreEquivalent(new[] { "Name", "Age" }, synced);
            Assert.AreEqual(1, skipped.Count);
            StringAssert.Contains(skipped[0], "Id");
        }
    }
}
