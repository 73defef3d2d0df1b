using System;
using Xunit;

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
