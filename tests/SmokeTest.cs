using Microsoft.VisualStudio.TestTools.UnitTesting;
using TorleVio.Framework.Support.Strings;

namespace TorleVio.Tests
{
    [TestClass]
    public class SmokeTest
    {
        [TestMethod]
        public void Builds() { Assert.IsTrue(true); }
    }
}
