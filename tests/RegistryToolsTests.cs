using System;
using Xunit;

// Every test uses the program's registry key. Under Mono, keys with the same path share one
// handle, and closing it on one thread breaks the key in use on another, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConverterProject.Tests
{
    public class RegistryToolsTests
    {
        [Fact]
        public void ValueIsReadBackUnderAnotherCasingOfItsName()
        {
            RegistryTools reg = new RegistryTools();
            Assert.True(reg.Write("TestValue", "stored"));
            Assert.Equal("stored", reg.Read("testVALUE"));
        }

        [Fact]
        public void NameNeverWrittenReadsAsNull()
        {
            Assert.Null(new RegistryTools().Read("Never" + Guid.NewGuid().ToString("N")));
        }
    }
}
