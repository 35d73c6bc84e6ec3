/*
 * Refractor reaching non-public members by name, and its errors for members it can't find.
 */
using System;
using Xunit;

namespace BetterReady.Tests
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test has its own Sample and a value set in one
    /// test does not reach another.
    /// </summary>
    public class RefractorTests
    {
        private class Sample
        {
            /// <summary>
            /// Starts at 1. Add reads it, so setting it shows up in the method's result.
            /// </summary>
            private int count = 1;

            private string Label { get; set; } = "a";

            /// <summary>
            /// ReadOnly has no setter and WriteOnly has no getter, which gives the two access
            /// errors at the end of the error test.
            /// </summary>
            public int ReadOnly { get; } = 2;

            public int WriteOnly
            {
                set
                {
                }
            }

            private int Add(int value)
            {
                return count + value;
            }
        }

        /// <summary>
        /// Built from a Type; the other constructor takes a type name, which the error test uses.
        /// </summary>
        private readonly Refractor sample = new Refractor(new Sample(), typeof(Sample));

        [Fact]
        public void ReachesFieldsPropertiesAndMethodsByName()
        {
            sample.Field["count"] = 5;
            sample.Property["Label"] = "b";

            Assert.Equal(5, sample.Field["count"]);
            Assert.Equal("b", sample.Property["Label"]);
            // The method indexer gives a callable that takes its arguments as an object array.
            // With count set to 5, Add(2) returns 5 + 2 = 7.
            Assert.Equal(7, sample["Add"](new object[] { 2 }));
        }

        [Fact]
        public void ThrowsItsMessageForWhatItCantFind()
        {
            // Messages name the type by its short name, Sample, not by its nested full name.
            Assert.Equal("Could not get the type NoSuchType.", Assert.Throws<Exception>(() => new Refractor(null, "NoSuchType")).Message);
            Assert.Equal("Could not get the value of the field Sample.missing.", Assert.Throws<Exception>(() => sample.Field["missing"]).Message);
            Assert.Equal("Could not set the value of the field Sample.missing.", Assert.Throws<Exception>(() => sample.Field["missing"] = 1).Message);
            Assert.Equal("Could not get the value of the property Sample.Missing.", Assert.Throws<Exception>(() => sample.Property["Missing"]).Message);
            Assert.Equal("Could not set the value of the property Sample.Missing.", Assert.Throws<Exception>(() => sample.Property["Missing"] = 1).Message);
            Assert.Equal("Could not get the value of the property Sample.WriteOnly.", Assert.Throws<Exception>(() => sample.Property["WriteOnly"]).Message);
            Assert.Equal("Could not set the value of the property Sample.ReadOnly.", Assert.Throws<Exception>(() => sample.Property["ReadOnly"] = 1).Message);
            // Only the lookup happens here, with no call, so a missing method already throws when
            // indexed.
            Assert.Equal("Could not invoke the method Sample.Missing.", Assert.Throws<Exception>(() => sample["Missing"]).Message);
        }
    }
}
