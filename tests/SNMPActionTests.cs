/*
 * ContractString joins items with commas, doubling a comma inside an item but not one inside
 * %...%. ExpandString reverses this and gives no items for blank text.
 */
using AutoMate.Plugins.SNMP.Actions;
using Xunit;

namespace AutoMate.Plugins.SNMP.Tests
{
    public class SNMPActionTests
    {
        [Fact]
        public void VarbindListsGoThroughOneStringAndBack()
        {
            var names = new[] { "a,b", "%Join(x, y)%", "c" };
            string contracted = SNMPAction.ContractString(names);
            Assert.Equal("a,,b,%Join(x, y)%,c", contracted);
            Assert.Equal(names, SNMPAction.ExpandString(contracted));
            Assert.Empty(SNMPAction.ExpandString(" "));
        }
    }
}
